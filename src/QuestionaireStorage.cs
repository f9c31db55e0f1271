/*
 * Holds questionnaire answers as numbered trials and scores them by how rarely each answer was
 * chosen.
 */
using System.Collections.Generic;

public class QuestionaireStorage : AbstractStorage
{
    public System.DateTime TimeStarted;
    public System.DateTime TimeCompleted;

    public enum AnswerId
    {
        /// <summary>
        /// Zero, so an Id that was never set reads as NotAnswered.
        /// </summary>
        NotAnswered = 0,
        Never,
        Rarely,
        Sometimes,
        Often,
        VeryOften,
    }

    public enum ErrorId
    {
        None,
        Anticipation,
        Timeout,
        WrongButtonPress
    }

    public class QuestionStorage : AbstractStorage
    {
        public int TrialNumber;
        public AnswerId Id;
    }


    public List<QuestionStorage> Trials = new List<QuestionStorage>();

    public override void OnBeforeSave()
    {

    }

    /// <summary>
    /// Never adds 800, Rarely 600, Sometimes 400 and Often 200, while VeryOften and NotAnswered add
    /// nothing. For example, answers of Never, Often and VeryOften score 1000.
    /// </summary>
    public int Score
    {
        get
        {
            int score = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].Id == AnswerId.Never)
                {
                    score += 800;
                }
                else if (Trials[i].Id == AnswerId.Rarely)
                {
                    score += 600;
                }
                else if (Trials[i].Id == AnswerId.Sometimes)
                {
                    score += 400;
                }
                else if (Trials[i].Id == AnswerId.Often)
                {
                    score += 200;
                }
            }
                return score;
        }
    }
}
