/*
 * Keeps a fixed number of spawned nodes in a dictionary keyed by consecutive sequence indices,
 * from head to tail, laid out left to right at a fixed spacing. Setup computes the horizontal
 * bounds and spawns the nodes, asking the ISequence for each index's id and passing it to the
 * subclass's SetupNode. CheckBounds recycles nodes: while the head node's world x is at or left of
 * the left bound, the head is moved one spacing past the tail, re-keyed to the next index and set
 * up again with that index's id.
 */
#define RELEASE

using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public abstract class SequencePool : MonoBehaviour
{
    Dictionary<int, GameObject> objectPool = new Dictionary<int, GameObject>();
    private int indexHead = 0;
    private int indexTail = 0;
    private float xLeft, xRight;
    private float xSpacing, yPos;
    private int numberOfSpawnedNodes;

    /// <summary>
    /// Requires Setup to have run, since the dictionary indexer throws on a missing key.
    /// </summary>
    public GameObject First
    {
        get { return this.objectPool[this.indexHead]; }
    }

    public GameObject Last
    {
        get { return this.objectPool[this.indexTail]; }
    }

    public int LastIndex
    {
        get { return this.indexTail; }
    }
    
    public int FirstIndex
    {
        get { return this.indexHead; }
    }

    public int NodeCount
    {
        get { return this.numberOfSpawnedNodes;  }
    }
    
    /// <summary>
    /// Valid indices run from head through tail inclusive; any other index logs an error and
    /// returns null.
    /// </summary>
    public GameObject GetIndex(int index)
    {
        // out of bounds
        if (index < this.indexHead || index > this.indexTail)
        {
            Debug.LogError("trying to access index out of bounds: " + index + ", index head: " + this.indexHead + ", index tail: " + this.indexTail);
            return null;
        }

        return this.objectPool[index];
    }


    public float XRight
    {
        get
        {
            return this.xRight;
        }
    }

    public float XLeft
    {
        get
        {
            return this.xLeft;
        }
    }

    private ISequence sequence;

    /// <summary>
    /// Each pass recycles at most one node, so the loop repeats until the head is back inside
    /// bounds, which handles several nodes leaving in one frame.
    /// </summary>
    public void CheckBounds()
    {
        while (IsHeadWithinBounds() == false) ;
    }

    public void Setup(ISequence __sequence, GameObject prefab, int poolCount, float __xSpacing, float __yPos = 0f)
    {
        this.numberOfSpawnedNodes = poolCount;
        this.sequence = __sequence;
        // The bounds are centred on zero: 10 nodes at spacing 2 give a width of 20, so xRight is
        // 10 and xLeft is -10.
        float xWidth = poolCount * __xSpacing;

        this.xRight = xWidth / 2f;
        this.xLeft = -this.xRight;
        this.yPos = __yPos;
        this.xSpacing = __xSpacing;

        this.CreateChildren(prefab);
    }

    /// <summary>
    /// Returns true when nothing needs to move, including when the pool is empty. False means one
    /// node was just recycled and the check must run again.
    /// </summary>
    private bool IsHeadWithinBounds()
    {   
        GameObject head;
        if(this.objectPool.TryGetValue(this.indexHead, out head))
        {
            // Case: Move last
            if (head.transform.position.x > this.xLeft)
            {
                return true;
            }


            GameObject tail;
            if (this.objectPool.TryGetValue(this.indexTail, out tail))
            {
                this.MoveHeadObjectToTail(head, tail);

                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The head object is placed one spacing past the tail, at x = spacing × (old tail + 1); for
    /// example, tail 9 with spacing 2 puts it at 20. Removing the head key before bumping both
    /// indices keeps the keys contiguous and the node count unchanged.
    /// </summary>
    private void MoveHeadObjectToTail(GameObject newTailObject, GameObject previousTailObject)
    {
        // Reposition to the end
        newTailObject.transform.localPosition = new Vector3(this.xSpacing * (this.indexTail + 1), this.yPos, 0f);

        // Move pools
        this.objectPool.Remove(this.indexHead);
        
        this.indexHead++;
        this.indexTail++;
        this.objectPool.Add(this.indexTail, newTailObject);

        // resetup tail object
        this.SetupNode(newTailObject, this.sequence.GetIndex(this.indexTail));
    }

    private void CreateChildren(GameObject prefab)
    {
        for (int index = 0; index < this.numberOfSpawnedNodes; index++)
        {
            var obj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            obj.transform.parent = this.transform;
            obj.transform.localPosition = new Vector3(this.xSpacing * index, this.yPos, 0.0f);
            this.objectPool.Add(index, obj);
            this.SetupNode(obj, this.sequence.GetIndex(index));
        }

        this.indexHead = 0;
        // After creation, head is 0 and tail is poolCount - 1.
        this.indexTail = this.numberOfSpawnedNodes - 1;
    }

    protected abstract void SetupNode(GameObject obj, string id);
}
