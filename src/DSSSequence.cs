/*
 * Builds the digit-to-symbol key and an unbounded list of digits from a generator seeded with a
 * value from 1 to 39. The constructor draws a shuffled caption (one symbol per digit 1 to 6), a
 * separate shuffle for the buttons, and a first chunk of 80 digits. GetIndex appends another chunk
 * when it is asked past the end.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class DSSSequence : ISequence {

	private const int genChunkSize = 80 ;

	public int seed ;

	private string possibleSequenceGlyphs = "123456";
	private System.Random rnd1;
	private List<string> sequence = new List<string> ();
	private Dictionary<string, string> symbols = new Dictionary<string, string> ();
    public List<string> buttons = new List<string>();
	public List<string> caption = new List<string> ();

	public DSSSequence() {

		// The int overload of Range excludes 40, so 39 seeds exist. A seed reproduces the key, the
		// buttons and the digits.
		seed = UnityEngine.Random.Range( 1,40);

		rnd1 = new System.Random ( seed );

		string possibles = possibleSequenceGlyphs.Substring(0);

		// Setup caption
		int k;

		for ( int j = 0; j < 6; j++ ) {
			// Draws without replacement; for example, k = 2 from "123456" takes "3" and leaves
			// "12456".
			k = rnd1.Next(0, possibles.Length );
			caption.Add ( possibles.Substring( k, 1) ) ;
			possibles = possibles.Remove ( k, 1);
		}

		for ( int i = 0; i < 6; i++ ) {
			// Digit "1" maps to caption[0], and so on up to "6" and caption[5].
			symbols.Add ( ( i + 1 ).ToString() , caption [i ]);
		}

        // Setup buttons
        possibles = possibleSequenceGlyphs.Substring(0);
        for (int j = 0; j < 6; j++)
        {
            k = rnd1.Next(0, possibles.Length);
            buttons.Add(possibles.Substring(k, 1));
            possibles = possibles.Remove(k, 1);
        }

        this.AddChunk ();
	}

    public string GetIndex( int index)
    {
		// Only one chunk is added per call, so an index may be at most Count + 79; access that
		// moves one index at a time always meets this.
		if (index > sequence.Count - 1) {
			this.AddChunk ();
		}
		return sequence [index];
    }


	public string GetSymbolCode (string digit) {
		return this.symbols [ digit ];
	}

	private void AddChunk ()
    {

		for(int i = 0 ; i < DSSSequence.genChunkSize ; i++) {
			// Digits are drawn uniformly and may repeat.
			sequence.Add ( possibleSequenceGlyphs[ rnd1.Next(0,possibleSequenceGlyphs.Length) ].ToString () );

		}
    }
}
