using UnityEngine;

// The pelts a wolf can wear: the pelt textures and tint applied to the skinned
// meshes of a wolf model, and their thumbnails for the customizer's pelt toolbar.
[System.Serializable]
public class WolfPelts : MonoBehaviour
{
	public Texture2D[] pelts;								// Set in the scene: "pelt_0", "pelt_1", ...

	[HideInInspector]
	public int peltIndex = 0;								// The last pelt applied
	[HideInInspector]
	public Color peltColor = Color.grey;					// The last tint applied

	private Texture[] thumbs = new Texture[0];

	// The toolbar shows each pelt as its own thumbnail.
	public void SetThumbs()
	{
		thumbs = new Texture[pelts.Length];
		for (int i = 0; i < pelts.Length; i++)
			thumbs[i] = pelts[i];
	}

	public Texture[] GetThumbs()
	{
		return thumbs;
	}

	public void SetPeltTexture(int index, Transform modelRoot)
	{
		peltIndex = index;
		foreach (Renderer r in modelRoot.GetComponentsInChildren(typeof(SkinnedMeshRenderer)))
			r.material.mainTexture = pelts[index];
	}

	public void SetPeltColor(Color color, Transform modelRoot)
	{
		peltColor = color;
		foreach (Renderer r in modelRoot.GetComponentsInChildren(typeof(SkinnedMeshRenderer)))
			r.material.color = color;
	}

	// A wolf whose pelt is set for good (another player's) lets go of the textures.
	public void DestroyPelts()
	{
		pelts = new Texture2D[0];
		thumbs = new Texture[0];
	}
}
