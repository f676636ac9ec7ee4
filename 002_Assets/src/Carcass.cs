/*
 * Tracks how much food is left on a carcass, shrinks it as creatures bite it, and sinks and
 * removes it once it is empty. Bites come in through EatAndCreditPhysiology or Eat; each lowers
 * foodPoints, refreshes the body texture and stage animation through SetTexture, and starts Vanish
 * when the value reaches zero. On a networked game each change is sent to the other peers as a
 * buffered RPC carrying this object's view ID. Vanish then calls RemoveFromScene, which destroys
 * the objects either through an RPC or directly.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo;
using Boo.Lang;

[Serializable()]
public class Carcass : MonoBehaviour
{
	public float maxFoodPoints = 100f;
	public float foodPoints = 100f;
	public GameObject bodyRenderer;
	public string[] bodyTextureNames;
	public GameObject animationObject;
	public string[] animationStageNames;
	/// <summary>
	/// Highest stage index already played; starting at 4 means a stage animation plays only once
	/// textureIdx drops below 4.
	/// </summary>
	private int lastPlayedIndex = 4;
	public float vanishDuration = 2.5f;
	public float vanishDepth = 2f;
	public GameObject vanishDestroyGO;
	public bool vanishing = false;

	/// <summary>
	/// Ensures the CarcassFed mission event is registered only on the first bite.
	/// </summary>
	private bool firstBite = true;

	/// <summary>
	/// Set once DestroyGameObjects runs, so buffered or repeated destroy requests do nothing.
	/// </summary>
	private bool destroyCalled = false;

	public void Start()
	{
		if (this.foodPoints > 0)
		{
			this.StartCoroutine(this.SetTexture());
		}
		else
		{
			// A carcass spawned with no food left skips the sinking animation and removes its
			// whole hierarchy at once.
			this.vanishDestroyGO = ((this.transform.root)).gameObject;
			this.RemoveFromScene();
		}
	}

	public void OnBitten(Transform sender)
	{
		if (this.firstBite)
		{
			MissionFSM.main.RegisterEvent(MissionFSM.Event.CarcassFed);
			this.firstBite = false;
		}
	}

	public void SetFoodPoints(float fp)
	{
		this.foodPoints = fp;
		if (global::Boo.Lang.Runtime.RuntimeServices.ToBool(global::Boo.Lang.Runtime.RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
		{
			// Sends the absolute value, so late joiners end up with the latest amount. The
			// receiver does not refresh the texture.
			this.networkView.RPC("SetNetworkPoints", RPCMode.OthersBuffered, new object[]{this.networkView.viewID, fp});
		}
	}

	[UnityEngine.RPC]
	public void SetNetworkPoints(NetworkViewID vid, float fp)
	{
		// Every RPC handler here checks the view ID so that only the carcass the call was meant
		// for reacts.
		if (vid == this.networkView.viewID)
		{
			this.foodPoints = fp;
		}
	}

	[UnityEngine.RPC]
	public void ReduceNetworkPoints(NetworkViewID vid, float fp)
	{
		if (vid == this.networkView.viewID)
		{
			this.foodPoints = Mathf.Max(this.foodPoints - fp, 0);
			if (!(this.foodPoints > 0))
			{
				this.StartCoroutine(this.Vanish());
			}
			this.StartCoroutine(this.SetTexture());
		}
	}

	public void EatAndCreditPhysiology(object args)
	{
		// A carcass that is already sinking can no longer be eaten.
		if (this.vanishing)
		{
			return;
		}
		// args holds three values: index 0 is a bite rate and index 2 a credit rate, both scaled
		// by the frame time into per-frame amounts, and index 1 is the biting GameObject.
		float biteAmount = global::Boo.Lang.Runtime.RuntimeServices.UnboxSingle(global::Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", global::Boo.Lang.Runtime.RuntimeServices.GetSlice(args, string.Empty, new object[]{
						0
					}), Time.deltaTime));
		GameObject biter = ((GameObject)global::Boo.Lang.Runtime.RuntimeServices.Coerce(global::Boo.Lang.Runtime.RuntimeServices.GetSlice(args, string.Empty, new object[]{
						1
					}), typeof(GameObject)));
		float creditAmount = global::Boo.Lang.Runtime.RuntimeServices.UnboxSingle(global::Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", global::Boo.Lang.Runtime.RuntimeServices.GetSlice(args, string.Empty, new object[]{
						2
					}), Time.deltaTime));
		this.foodPoints = Mathf.Max(this.foodPoints - biteAmount, 0);
		if (!(this.foodPoints > 0))
		{
			this.StartCoroutine(this.Vanish());
		}
		this.StartCoroutine(this.SetTexture());
		Physiology phys = ((Physiology)(biter.GetComponent(typeof(Physiology))));
		// A biter at full health recovers the credit amount. Otherwise it recovers the same amount
		// it removed from the carcass.
		if (phys.isFullHealth())
		{
			phys.Recover(creditAmount);
		}
		    else
		    {
			    phys.Recover(biteAmount);
		    }
		if (global::Boo.Lang.Runtime.RuntimeServices.ToBool(global::Boo.Lang.Runtime.RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
		{
			// Peers receive only the amount that was subtracted and apply it through
			// ReduceNetworkPoints.
			this.networkView.RPC("ReduceNetworkPoints", RPCMode.OthersBuffered, new object[]{this.networkView.viewID, biteAmount});
		}
	}

	public void Eat(float fp)
	{
		this.foodPoints = Mathf.Max(this.foodPoints - fp, 0);
		if (!(this.foodPoints > 0))
		{
			this.StartCoroutine(this.Vanish());
		}
		this.StartCoroutine(this.SetTexture());
		if (global::Boo.Lang.Runtime.RuntimeServices.ToBool(global::Boo.Lang.Runtime.RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
		{
			this.networkView.RPC("ReduceNetworkPoints", RPCMode.OthersBuffered, new object[]{this.networkView.viewID, fp});
		}
	}

	public IEnumerator SetTexture()
	{
		if ((this.bodyRenderer) && this.bodyTextureNames != null)
		{
			// Maps the remaining food onto a texture slot. With 4 textures and a maximum of 100,
			// 100 points gives 3.5 and then 3, 50 points gives 1.5 and then 1, and 10 points gives
			// -0.1, which the int cast truncates toward zero, giving 0.
			int textureIdx = ((int)(this.foodPoints * global::UnityScript.Lang.Extensions.get_length(this.bodyTextureNames) / this.maxFoodPoints - 0.5f));
			this.bodyRenderer.renderer.material.mainTexture = ((Texture)global::Boo.Lang.Runtime.RuntimeServices.Coerce(Resources.Load(this.bodyTextureNames[global::Boo.Lang.Runtime.RuntimeServices.NormalizeArrayIndex(this.bodyTextureNames, textureIdx)]), typeof(Texture)));
			if (this.animationStageNames != null && global::UnityScript.Lang.Extensions.get_length(this.animationStageNames) > 0 && this.lastPlayedIndex > textureIdx)
			{
				this.lastPlayedIndex = textureIdx;
				this.animationObject.animation[this.animationStageNames[global::Boo.Lang.Runtime.RuntimeServices.NormalizeArrayIndex(this.animationStageNames, textureIdx)]].wrapMode = WrapMode.Once;
				this.animationObject.animation.Play(this.animationStageNames[global::Boo.Lang.Runtime.RuntimeServices.NormalizeArrayIndex(this.animationStageNames, textureIdx)]);
				// Waits for the clip to finish before the coroutine ends.
				yield return new WaitForSeconds(this.animationObject.animation.clip.length);
			}
		}
	}

	[UnityEngine.RPC]
	public void DestroyGameObjects(NetworkViewID vid)
	{
		if (vid == this.networkView.viewID && !destroyCalled)
		{
			destroyCalled = true;
			
			Network.Destroy(this.gameObject);
			Destroy(((this.vanishDestroyGO.transform.root)).gameObject);
		}
	}

	public void RemoveFromScene()
	{
		if (global::Boo.Lang.Runtime.RuntimeServices.ToBool(global::Boo.Lang.Runtime.RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && !destroyCalled)
		{
			// AllBuffered also runs DestroyGameObjects locally, so the sender destroys its copy
			// through the same guarded path.
			this.networkView.RPC("DestroyGameObjects", RPCMode.AllBuffered, this.networkView.viewID);
		}
		else if (!global::Boo.Lang.Runtime.RuntimeServices.ToBool(global::Boo.Lang.Runtime.RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
		{
			Destroy(((this.vanishDestroyGO.transform.root)).gameObject);
		}
	}

	public IEnumerator Vanish()
	{
		if (this.vanishDestroyGO && !this.vanishing)
		{
			this.vanishing = true;
			float bodyY = this.vanishDestroyGO.transform.position.y;
			float vanishTimer = 0;
			while (vanishTimer < this.vanishDuration)
			{
				// Lerps downward over the duration. With a depth of 2 and a duration of 2.5 s, the
				// object sits 1 unit lower at 1.25 s.
				float buryY = Mathf.Lerp(bodyY, bodyY - this.vanishDepth, vanishTimer / this.vanishDuration);
				Vector3 tempPos = this.vanishDestroyGO.transform.position;
				tempPos.y = buryY;
				this.vanishDestroyGO.transform.position = tempPos;
				yield return null;
				vanishTimer = vanishTimer + Time.deltaTime;
			}
			this.RemoveFromScene();
			yield break;
		}
	}

	public float getLifebarValue()
	{
		// Returns a value from 0 to 1 while foodPoints stays between 0 and maxFoodPoints. Eating
		// clamps it at 0.
		return this.foodPoints / this.maxFoodPoints;
	}

}
