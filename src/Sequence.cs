/*
 * Two interfaces: one returns a string for an int index, and one takes a string id in Setup.
 */
using UnityEngine;

public interface ISequence
{
    string GetIndex(int index);
}

public interface ISequenceNode
{
    void Setup(string id);
}
