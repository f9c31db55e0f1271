/*
 * Generates a fixed list of 40 reaction-time trials at construction, each with a pointing
 * direction, a side and a duration. The generator is seeded from a GUID hash, so runs differ.
 * Trials are then read by index, and an index outside 0 to 39 throws from the list.
 */
using System;
using System.Collections.Generic;

public class CRTSequence {

    /********	Constants 	********/
    public static readonly int MAX_TRIALS = 40;
    public static readonly float FIXED_TIMESTEP = 0.03f;
    /// <summary>
    /// 0.03 * 8 = 0.24 seconds is the shortest trial, and the next line gives 0.03 * 133 = 3.99
    /// seconds as the longest.
    /// </summary>
    private readonly float MIN_TIME_PER_TRIAL = CRTSequence.FIXED_TIMESTEP * 8; // 8 frames to react at 30 fps
    private readonly float MAX_TIME_PER_TRIAL = CRTSequence.FIXED_TIMESTEP * 133; // 4 secs
    private int seed ;
    private System.Random rnd1 ;

    /********	Sequence	********/
    private List<CRTTrial> sequence = new List<CRTTrial>();

    /********	Constructor	********/
    public CRTSequence() {

        // create a real seed
        
        seed = BitConverter.ToInt32 ( BitConverter.GetBytes( Guid.NewGuid ().GetHashCode() ), 0 ); // real random
        rnd1 = new System.Random ( seed );

        // Generate sequence;
        
        this.Generate();
        
    }

    /********	Public 		********/

    public CRTTrial GetIndex( int index) {
        return this.sequence[ index ];
    }

    /********	Private 	********/

    private void Generate ()  {

        int left = 0;
        int right = 0;
		CRTTrialTypes randomType;

        for ( int i = 0; i < MAX_TRIALS; i++ ) {

			// The directions are balanced: each side is capped at MAX_TRIALS / 2. Once left
			// reaches 20, the last branch forces right, so 40 trials always give 20 of each.
			if ( rnd1.NextDouble() > .5 && right < MAX_TRIALS / 2 ) {
				randomType = CRTTrialTypes.POINTING_RIGHT;
				right++;

			} else if ( left < MAX_TRIALS / 2 ) {
				randomType = CRTTrialTypes.POINTING_LEFT;
				left++;

			} else {
				randomType = CRTTrialTypes.POINTING_RIGHT;
				right++;

			}

			// The side is drawn independently of the direction. The duration is uniform over 0.24
			// to 3.99 seconds; for example, a draw of 0.5 gives 0.5 * 3.75 + 0.24 = 2.115.
			this.sequence.Add (

                new CRTTrial(

					randomType,
					rnd1.NextDouble() > .5 ? CRTTrialSides.LEFT : CRTTrialSides.RIGHT,
					rnd1.NextDouble() * ( MAX_TIME_PER_TRIAL - MIN_TIME_PER_TRIAL ) + MIN_TIME_PER_TRIAL

                )

            );

        }

    }

}
