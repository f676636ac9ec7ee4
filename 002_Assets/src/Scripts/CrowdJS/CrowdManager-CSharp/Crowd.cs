/*
 * Buckets agents into a cellCount-cubed grid of cubes with side cellLength, starting at
 * cellOrigin, so nearby-agent lookups scan only one cell and its six face neighbours. Agents
 * register through AddAgent and move between cells with RemoveFromCell and AddToCell. Each frame,
 * Update averages their positions plus steering vectors into flockCenter. Destroyed agents are
 * dropped lazily: from the agent list in Update and from cells in getAgentsForCell.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]

public class Crowd : MonoBehaviour {
	
	// crowd management for spitting agents into cells based on location to reduce avoidance component count
	
	public Array agents;
	public Array[] cells;
	public int cellCount = 8;
	public Vector3 cellOrigin = Vector3.zero;
	public float cellLength = 5;
	
	public Vector3 flockCenter;
	
	public void Awake (){
		// Creates one list per cell; for example, 8 gives 512 cells. Awake must run before any
		// agent is added.
		int count = cellCount*cellCount*cellCount;
		cells = new Array[count];
		for(int i = 0;i<count;i++){
			cells[i] = new Array();
		}
		agents = new Array();
	}
	
	public void Update (){
		
		
		flockCenter = Vector3.zero;
		for(int i =0;i<agents.length;i++){
			CrowdAgent agent = agents[i] as CrowdAgent;
			if(agent){
			
				flockCenter += agent.moveTransform.position+agent.targetVector;
			}else{
				// Destroyed agents test false, and stepping i back keeps the next entry from being
				// skipped.
				agents.RemoveAt(i);
				i--;
			}
		}
		if(agents.length > 0)flockCenter /= agents.length;
	}
	
	public void AddAgent(CrowdAgent ag){
		agents.Add(ag);
		ag.crowd = this;
		AddToCell(ag);
	}
	public Array getCell(Vector3 pos){
		// this should only be temporary
		if(pos.x > 100000 || pos.y > 100000 || pos.z > 100000 || pos.x < -100000 || pos.y < -100000 || pos.z < -100000){
			return cells[0];
		}
		
		// Positions outside the grid clamp into edge cells. For example, with origin zero, length
		// 5 and cellCount 8, pos (12,-3,60) gives (2.4,-0.6,12), clamped to (2,0,7), which is
		// index 7*64+2 = 450.
		Vector3 v = pos - cellOrigin;
		v/=cellLength;
		int x = (int)Mathf.Clamp(v.x,0,cellCount-1);
		int y = (int)Mathf.Clamp(v.y,0,cellCount-1);
		int z = (int)Mathf.Clamp(v.z,0,cellCount-1);
		return cells[z*cellCount*cellCount + y*cellCount + x];
		
	}
	
	public Array[] getCellAndNeighbors(Vector3 pos){
		// assume the CrowdAgent doesn't check a cell outisde the possible range
		// this should only be a temporary fix
		int x;
		int y;
		int z;
		if(pos.x > 100000 || pos.y > 100000 || pos.z > 100000 || pos.x < -100000 || pos.y < -100000 || pos.z < -100000){
			x = 0;
			y = 0;
			z = 0;
		}else{
		
			Vector3 v = pos - cellOrigin;
			v/=cellLength;
			x = (int)Mathf.Clamp(v.x,0,cellCount-1);
			y = (int)Mathf.Clamp(v.y,0,cellCount-1);
			z = (int)Mathf.Clamp(v.z,0,cellCount-1);
		}
		Array cellMap = new Array();
		// The agent's own cell comes first, then up to six face neighbours; a corner cell yields
		// four cells and an interior cell yields seven.
		cellMap.Add(z*cellCount*cellCount + y*cellCount + x);
		if(x>0)cellMap.Add(z*cellCount*cellCount + y*cellCount + (x-1));
		if(y>0)cellMap.Add(z*cellCount*cellCount + (y-1)*cellCount + x);
		if(z>0)cellMap.Add((z-1)*cellCount*cellCount + y*cellCount + x);
		if(x<cellCount-1)cellMap.Add(z*cellCount*cellCount + y*cellCount + (x+1));
		if(y<cellCount-1)cellMap.Add(z*cellCount*cellCount + (y+1)*cellCount + x);
		if(z<cellCount-1)cellMap.Add((z+1)*cellCount*cellCount + y*cellCount + x);
		
		Array[] cells = new Array[cellMap.length];
		for(int i = 0;i<cellMap.length;i++){
			cells[i] = this.cells[(int)cellMap[i]];
		}
		
		return cells;
	}
	
	public Array getAgentsForCell(Vector3 pos){
		Array[] cells = getCellAndNeighbors(pos);
		
		Array agents = new Array();
		
		for(int j =0;j<cells.Length;j++){
			Array cell = cells[j];
			for(int i = 0;i<cell.length;i++){
				CrowdAgent agent = cell[i] as CrowdAgent;
				if(agent)agents.Add(cell[i]);else{cell.RemoveAt(i);i--;}
			}
		}
		
		return agents;
	}
	
	public void AddToCell(CrowdAgent agent){
		Array cell = getCell(agent.moveTransform.position);
		for(int i =0;i<cell.length;i++){
			// Returns early if the agent is already filed here, which avoids duplicates.
			if(cell[i] as CrowdAgent == agent)return;
		}
		cell.Add(agent);
	}
	public void RemoveFromCell(CrowdAgent agent){
		// Looks up the cell from prevPos, so prevPos must still be the position the agent was
		// filed under.
		Array cell = getCell(agent.prevPos);
		for(int i =0;i<cell.length;i++){
			if(cell[i] as CrowdAgent == agent){
				cell.RemoveAt(i);
				break;
			}
		}
	}
	public void Main (){}
}
