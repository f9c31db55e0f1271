/*
 * Accumulates frame times into a running sum, count and maximum. It keeps a separate list of times
 * sampled at critical moments and counts the spikes among them that exceed a threshold.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerformanceData
{
    List<float> _crits = new List<float>();

    float _sum = 0;
    int _count = 0;
    float _max = 0;

    public float avgFrameUpdate
    {
        get
        {
            // With no frames recorded this returns 0 instead of dividing by zero.
            if (_count <= 0)
                return 0;
            return _sum / _count;
        }
    }

    public float maxFrameUpdate
    {
        get {  return _max; }
    }

    public void AddFrameUpdate(float deltaTime)
    {
        _sum += deltaTime;
        _count++;
        _max = Mathf.Max(_max, deltaTime);
    }

    public void AddCriticalMoment(float deltaTime)
    {
        _crits.Add(deltaTime);
    }

    public int GetCriticalSpikes(float threshold = 0.05f)
    {
        int count = 0;

        for (int index = 0; index < _crits.Count; index++)
        {
            // Only samples strictly greater than the threshold count; with the default of 0.05, a
            // sample of exactly 0.05 is not a spike.
            count += _crits[index] > threshold ? 1 : 0;
        }

        return count;
    }

    public int GetCriticalMomentsCount()
    {
        return _crits.Count;
    }
}
