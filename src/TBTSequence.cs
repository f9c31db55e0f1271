/*
 * Builds a random sequence of single-character glyphs from "12356" on demand, in chunks of 80,
 * using a System.Random seeded once per instance. The seed and the first chunk are logged on
 * construction.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TBTSequence : ISequence
{
    private const int genChunkSize = 80;


    private string possibleSequenceGlyphs = "12356";
    public string GetPossibleSequenceGlyphs()
    {
        return this.possibleSequenceGlyphs;
    }

    List<string> sequence = new List<string>();

    // setup seeded random generation
    private uint seed;
    private System.Random rnd1;

    public TBTSequence()
    {
        // The bits of a new Guid's hash are read as a uint for logging, then cast back to int for
        // the generator, so the logged seed rebuilds the same sequence.
        this.seed = System.BitConverter.ToUInt32(System.BitConverter.GetBytes(System.Guid.NewGuid().GetHashCode()), 0);
        this.rnd1 = new System.Random((int)this.seed);

        this.AddChunk();

        Debug.Log(string.Format("Seed: {0}, Sequence: {1}", seed.ToString(), string.Join("", this.sequence.ToArray())));
    }

    public string GetIndex(int index)
    {
        // Asking for an index past the end adds one more chunk of 80.
        if (index > this.sequence.Count - 1)
        {
            this.AddChunk();
        }

        return this.sequence[index];
    }

    private void AddChunk()
    {
        for (int p = 0; p < genChunkSize; p++)
        {
            // Next(0, 5) has an exclusive upper bound, giving each of the five glyphs an equal
            // chance.
            this.sequence.Add(this.possibleSequenceGlyphs[rnd1.Next(0, this.possibleSequenceGlyphs.Length)].ToString());
        }
    }
}
