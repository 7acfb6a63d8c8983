/*
 * Holds one level's node graph as serialized data. Nodes carry a level and slot, and each edge
 * names a manoeuvre plus the index of the next node in nodes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GraphData : MonoBehaviour {
	public int[] idealPath;
	private int nodeIndex;
	
	[SerializeField]
    public List<GraphNode> nodes;
	
	public int maxSlotCount;
	
	public int height;
	
	public float levelHeight;
	
	public bool hasPushThrough;
	
	[Serializable]
    public class GraphNode
	{
		public int level;
		public int slot;
		public List<GraphEdge> edges;
		
		public bool isPushedThrough;
		
		public int maxSlotCount;
		
		public bool Equals(GraphNode other)
		{
			if(ReferenceEquals(null, other)) return false;
			if(ReferenceEquals(this, other)) return true;
			// Nodes match on the same level and either the same slot and push-through flag, or
			// both pushed through with slots half of maxSlotCount apart, e.g. slots 1 and 5 out of
			// 8.
			return other.level == level && (other.slot == slot && other.isPushedThrough==isPushedThrough || ( isPushedThrough && other.isPushedThrough && Math.Abs(other.slot-slot) == (maxSlotCount/2)));
		}
	};
	
	[Serializable]
    public class GraphEdge
	{
		public int manuever;
		public int nextNodeIndex;
	};


}
