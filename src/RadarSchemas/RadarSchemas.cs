/*
 * Serializable record shapes for the Trails, SymbolCheck, PDQ, CodeBreaker and Spotter tasks, plus
 * two shared enums. Every task record starts with time and timeCompleted as doubles and an int
 * score, and ends with an int appVersion. SymbolCheck, CodeBreaker and Spotter each split their
 * figures into four nested quarter summaries, and each summary carries its own InputType. Trails
 * instead keeps seventeen separate interval ints.
 */
namespace RadarSchemas
{
  /// <summary>
  /// UNKNOWN is declared last, so the default value of an unset InputType field is KEYBOARD, not
  /// UNKNOWN.
  /// </summary>
  [System.Serializable]
  public enum InputType 
  {
    KEYBOARD,
    MOUSE,
    TOUCHSCREEN,
    UNKNOWN
  }

  /// <summary>
  /// The underlying ints follow declaration order, from NEVER as 0 up to VERYOFTEN as 4, so
  /// reordering the members shifts the number each answer maps to.
  /// </summary>
  [System.Serializable]
  public enum PDQAnswer
  {
    NEVER,
    RARELY,
    SOMETIMES,
    OFTEN,
    VERYOFTEN
  }
  
  [System.Serializable]
  public struct Trails_Data
  {
    public double time;
    public double timeCompleted;
    public int score;
    public int duration;
    public int layoutVersion;
    public int wrongNode;
    public int lostContact;
    public int longestTrial;
    public int iqrCompletion;
    /// <summary>
    /// intervalOne to intervalSeventeen are separate int fields rather than an array, so adding or
    /// removing one changes the record's shape.
    /// </summary>
    public int intervalOne;
    public int intervalTwo;
    public int intervalThree;
    public int intervalFour;
    public int intervalFive;
    public int intervalSix;
    public int intervalSeven;
    public int intervalEight;
    public int intervalNine;
    public int intervalTen;
    public int intervalEleven;
    public int intervalTwelve;
    public int intervalThirteen;
    public int intervalFourteen;
    public int intervalFifteen;
    public int intervalSixteen;
    public int intervalSeventeen;
    public int appVersion;
  }

  [System.Serializable]
  public struct SymbolCheckQuarterSummary 
  {
    public int correct;
    public int incorrect;
    public int timeouts;
    public InputType inputType;
  }
  
  [System.Serializable]
  public struct SymbolCheck_Data
  {
    public double time;
    public double timeCompleted;
    public int score;
    public int completed;
    public int correct;
    public int incorrect;
    public int timeouts;
    public InputType inputType;
    /// <summary>
    /// The quarter summaries are structs, so each one is held by value inside the record.
    /// </summary>
    public SymbolCheckQuarterSummary quarterSummaryOne;
    public SymbolCheckQuarterSummary quarterSummaryTwo;
    public SymbolCheckQuarterSummary quarterSummaryThree;
    public SymbolCheckQuarterSummary quarterSummaryFour;
    public int appVersion;
  }
  
  [System.Serializable]
  public struct PDQ_Data
  {
    public double time;
    public double timeCompleted;
    public int score;
    /// <summary>
    /// An unset question reads as NEVER, the PDQAnswer zero value.
    /// </summary>
    public PDQAnswer questionOne;
    public PDQAnswer questionTwo;
    public PDQAnswer questionThree;
    public PDQAnswer questionFour;
    public PDQAnswer questionFive;
    public int appVersion;
  }
  
  [System.Serializable]
  public struct CodeBreakerQuarterSummary 
  {
    public int longestTrial;
    public int meanTime;
    public int incorrect;
    public InputType inputType;
  }
  
  [System.Serializable]
  public struct CodeBreaker_Data
  {
    public double time;
    public double timeCompleted;
    public int score;
    public int completed;
    public int incorrect;
    public int longestTrial;
    public int iqrCompletion;
    public InputType inputType;
    public CodeBreakerQuarterSummary quarterSummaryOne;
    public CodeBreakerQuarterSummary quarterSummaryTwo;
    public CodeBreakerQuarterSummary quarterSummaryThree;
    public CodeBreakerQuarterSummary quarterSummaryFour;
    public int appVersion;
  }

  [System.Serializable]
  public struct SpotterQuarterSummary 
  {
    public int timeouts;
    public int anticipations;
    public int incorrect;
    public InputType inputType;
  }
  
  [System.Serializable]
  public struct Spotter_Data {
    public double time;
    public double timeCompleted;
    public int score;
    public int meanLatency;
    public int timeouts;
    public int anticipations;
    public int incorrect;
    public InputType inputType;
    public SpotterQuarterSummary quarterSummaryOne;
    public SpotterQuarterSummary quarterSummaryTwo;
    public SpotterQuarterSummary quarterSummaryThree;
    public SpotterQuarterSummary quarterSummaryFour;
    public int appVersion;
  }
}
