/*
 * Lays trigger capsules along a creature's path so scent rays can find them. With autoStart on,
 * Start names the trail from the nearest ancestor Physiology, for example "Male Elk", and
 * schedules LayScent every scentColliderInterval seconds. Each capsule gets a ScentInfo, is
 * parented under the shared scent controller and is registered there. LaySpokes, an RPC, instead
 * emits one particle per step along several spokes and lays matching capsules whose age is
 * backdated so they expire with their particles.
 */
using UnityEngine;

[System.Serializable]
public class LayDownScentTrail : MonoBehaviour {

	public float scentColliderInterval = 3;
	private Vector3 lastPositionLaid;
	public static ScentController scentController;
	private string animalDescriptor = "Elk";
	private Physiology phys;
	
	public float colliderRadius = .5f;
	public bool autoStart = true;
	
	public bool centerOnParticle = false;

	public float spokeDropSpacing = .5f;
	
	private TerrainData terrainData;
	private float currHeight = 0;
	
	public void Awake()
	{
		// Looked up by this exact name; the static field is shared by every trail in the scene.
		scentController = GameObject.Find(" Scent Controller").GetComponent(typeof(ScentController)) as ScentController;
	}
	
	public void Start () {
		
		lastPositionLaid = transform.position;
		if(autoStart)
		{
			InvokeRepeating("LayScent",0,scentColliderInterval);

			
			Transform curPhys = this.transform.parent;
			// Walks up the parents until one carries a Physiology; if none does, the trail
			// disables itself and cancels the repeating call.
			while(curPhys && !curPhys.GetComponent(typeof(Physiology)))
			{
				curPhys = curPhys.parent;
			}
			if(curPhys)
				{
					phys = curPhys.GetComponent(typeof(Physiology)) as Physiology;
					// Any sex other than Male reads as "Female ".
					animalDescriptor = (phys.sex != Sex.Male)?"Female ":"Male ";
					if(phys.creatureType == CreatureType.Elk)
						animalDescriptor += "Elk";
					else if(phys.creatureType == CreatureType.Hare)
						animalDescriptor += "Hare";
					else if(phys.creatureType == CreatureType.Coyote)
						animalDescriptor += "Coyote";
					else if(phys.creatureType == CreatureType.Wolf)
						animalDescriptor += "Wolf";
					else if(phys.creatureType == CreatureType.Grizzly)
						animalDescriptor += "Grizzly";
				}
				else
				{
					print("couldn't find a Physiology script!");
					enabled = false;
					CancelInvoke("LayScent");
				}
		}
		// Putting the object on the scent layer lets the scent-layer raycast mask hit what it
		// lays.
		gameObject.layer = Layers.scent;
		
		terrainData = Terrain.activeTerrain.terrainData;
		
	}
	
	public void LayScent () {
		// Skips a step shorter than about 0.316 units (square 0.1); lastPositionLaid is left as it
		// was, so the next call measures from the same point.
		if((transform.position - lastPositionLaid).sqrMagnitude < .1f)
			return;



		Vector3 trailMidpoint;
		trailMidpoint = (lastPositionLaid+transform.position)*.5f;
		
		GameObject scentObj;
		scentObj = new GameObject(animalDescriptor+" (Scent: "+Time.time+")");
		scentObj.transform.position = trailMidpoint;
		// LookAt aligns the local z axis with the segment, and direction 2 makes the capsule run
		// along z.
		scentObj.transform.LookAt(transform.position);
		scentObj.transform.parent = scentController.transform;
		scentObj.layer = Layers.scent;
		CapsuleCollider col;
		col = (CapsuleCollider)scentObj.AddComponent(typeof(CapsuleCollider));
		col.direction = 2;
		// Segment length plus both end caps: a 3 unit move with radius 0.5 gives height 4.
		col.height = Vector3.Distance(lastPositionLaid, transform.position)+colliderRadius*2;
		col.radius = colliderRadius;
		col.isTrigger = true;
		ScentInfo scentInfo;
		scentInfo = (ScentInfo)scentObj.AddComponent(typeof(ScentInfo));
		scentInfo.descriptor = animalDescriptor;
		
		// Depends on phys having been found in Start.
		if(phys.isVeryLowHealth())
			scentInfo.descriptor +="\nVery Low Health!";
		else if(phys.isLowHealth())
			scentInfo.descriptor +="\nLow Health!";
		
		scentInfo.timeLaid = Time.time;
		// ScentInfo takes this emitter's maxEnergy as the scent's lifetime.
		scentInfo.scentGFX = (ParticleRenderer)this.renderer;
		
		scentController.AddScent(scentInfo);
		
		
		lastPositionLaid = transform.position;
	}
	
	[RPC]
	public void LaySpokes (Vector3 triggerCenter, float triggerRadius, int numSpokes, string animalDescriptor) {
		
		// Chunks per spoke, truncated: radius 5.2 and spacing 0.5 give 10; with 8 spokes that is
		// 80 particles, 45 degrees apart.
		int distCounter = (int)(triggerRadius / spokeDropSpacing);
		int totalParticlesPerRow = distCounter * numSpokes;
		
		float angleIncr = 360f/numSpokes;
		
		ParticleEmitter otherEmitter = (ParticleEmitter)GetComponent(typeof(ParticleEmitter));
		
		
		if(!terrainData)
			terrainData = Terrain.activeTerrain.terrainData;
		
		
		transform.LookAt(triggerCenter);
		
		transform.position = triggerCenter + transform.TransformDirection(Vector3.forward)*triggerRadius*2;
		
		
		otherEmitter.ClearParticles();
		otherEmitter.Emit(totalParticlesPerRow);
		// Turns off continuous emission, so only the particles placed below remain, one per chunk,
		// filling index 0 up to totalParticlesPerRow - 1.
		otherEmitter.emit = false;
		Particle[] ParticlesUsed;
		ParticlesUsed = otherEmitter.particles;
		
		// Territory markers keep the emitter's configured lifetime; anything else lives three
		// times the radius in seconds.
		if(animalDescriptor != "Territory Marker")
			otherEmitter.maxEnergy = triggerRadius*3;
	
		int whichParticle = 0;
		for(int curSpokeIndex = 0; curSpokeIndex < numSpokes; curSpokeIndex++)
		{
			//gotta make sure it always starts the same height above THE TERRAIN - could vary with spacing granularity
			currHeight = terrainData.GetInterpolatedHeight((transform.position.x / terrainData.size.x), (transform.position.z / terrainData.size.z));
			lastPositionLaid = new Vector3(transform.position.x, currHeight, transform.position.z) + Vector3.forward*triggerRadius;
			transform.position = transform.position + (triggerCenter-transform.position).normalized*spokeDropSpacing;
		
			
			// Dividing world x and z by the terrain size gives the 0..1 coordinates
			// GetInterpolatedHeight takes.
			currHeight = terrainData.GetInterpolatedHeight((transform.position.x / terrainData.size.x), (transform.position.z / terrainData.size.z));
			transform.position = new Vector3(transform.position.x, currHeight, transform.position.z);
			
			for(int curSpokeChunk = 0; curSpokeChunk < distCounter; curSpokeChunk++)
			{
				Vector3 trailMidpoint = (lastPositionLaid+transform.position)*.5f;
				float distToCenter = (triggerCenter-transform.position).magnitude;
				
				GameObject scentObj;
				scentObj = new GameObject(animalDescriptor+" (Scent: "+Time.time+")");
				
				
				if(centerOnParticle)
					scentObj.transform.position = transform.position;
				else
					scentObj.transform.position = trailMidpoint;
				
				scentObj.transform.LookAt(transform.position);
				scentObj.transform.parent = scentController.transform;
				scentObj.layer = Layers.scent;
				CapsuleCollider col;
				col = (CapsuleCollider)scentObj.AddComponent(typeof(CapsuleCollider));
				col.direction = 2;
				
				if(centerOnParticle)
					col.height = colliderRadius*2;
				else
					col.height = Vector3.Distance(lastPositionLaid, transform.position)+colliderRadius*2;
				col.radius = colliderRadius;
				col.isTrigger = true;
				ScentInfo scentInfo;
				scentInfo = (ScentInfo)scentObj.AddComponent(typeof(ScentInfo));
				scentInfo.descriptor = animalDescriptor;
				// Backdating pairs with CheckScentAge: remaining life is maxEnergy*(1 -
				// dist/radius), the particle's energy below; radius 10, maxEnergy 30 and dist 5
				// give 15 seconds.
				scentInfo.timeLaid = Time.time - otherEmitter.maxEnergy * (distToCenter/triggerRadius);
				scentInfo.scentGFX = (ParticleRenderer)this.renderer;
				scentController.AddScent(scentInfo);
				// The first chunk of a spoke measures from the offset point set before the loop,
				// so its capsule is dropped unless centered on the particle; the controller
				// removes the destroyed entry on a later pass.
				if(curSpokeChunk ==0 && !centerOnParticle)
					Destroy(scentObj);

				ParticlesUsed[whichParticle].position = transform.position;
				ParticlesUsed[whichParticle].energy = otherEmitter.maxEnergy*(1-distToCenter/triggerRadius);
				
				
				lastPositionLaid = transform.position;
				
				transform.position = transform.position + (triggerCenter-transform.position).normalized*spokeDropSpacing;
				transform.position = new Vector3(transform.position.x, Terrain.activeTerrain.SampleHeight(transform.position), transform.position.z);
				whichParticle++;
			}
			transform.rotation *= Quaternion.AngleAxis(angleIncr, Vector3.up);
			transform.position += transform.TransformDirection(Vector3.forward) * triggerRadius;
			
		}
			
		// Assigning the array back applies the edited positions and energies to the emitter.
		otherEmitter.particles = ParticlesUsed;
			
	}
		
	
}
