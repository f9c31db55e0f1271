/*
 * In Awake, replaces the sequence labels on the trail tutorial slides with a localised sequence
 * for Korean, Chinese, Japanese or Arabic. Any other language leaves the texts as set in the
 * scene. Each public list groups every Text that shows one step of the sequence, so a single loop
 * per list relabels all its copies at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TMTTutorialSetup : MonoBehaviour
{
    // Till the second to last tutorial slide.
    public List<Text> a = new List<Text>();
    /// <summary>
    /// Lists b through i follow a, one list per step, filled in the inspector; an empty list just
    /// skips its loop.
    /// </summary>
    public List<Text> b = new List<Text>();
    public List<Text> c = new List<Text>();
    public List<Text> d = new List<Text>();
    public List<Text> e = new List<Text>();
    public List<Text> f = new List<Text>();
    public List<Text> g = new List<Text>();
    public List<Text> h = new List<Text>();
    public List<Text> i = new List<Text>();
    //For the last slide
    public List<Text> one = new List<Text>();
    /// <summary>
    /// Lists one to nine hold the last slide's labels. Only the Arabic branch touches them, so in
    /// Korean, Chinese and Japanese the last slide keeps its scene text.
    /// </summary>
    public List<Text> two = new List<Text>();
    public List<Text> three = new List<Text>();
    public List<Text> four = new List<Text>();
    public List<Text> five = new List<Text>();
    public List<Text> six = new List<Text>();
    public List<Text> seven = new List<Text>();
    public List<Text> eight = new List<Text>();
    public List<Text> nine = new List<Text>();

    // Use this for initialization
    void Awake()
    {
        // The comparison is exact and case-sensitive, so Strings.currentLanguage must match these
        // names letter for letter. Running in Awake sets the labels before any Start and before
        // the first frame is drawn.
        if (Strings.currentLanguage == "Korean")
        {
            // Korean uses Hangul syllables from 가 to 자 in their conventional order.
            for (int i = 0; i < a.Count; i++)
                a[i].text = "가";
            for (int i = 0; i < b.Count; i++)
                b[i].text = "나";
            for (int i = 0; i < c.Count; i++)
                c[i].text = "다";
            for (int i = 0; i < d.Count; i++)
                d[i].text = "라";
            for (int i = 0; i < e.Count; i++)
                e[i].text = "마";
            for (int i = 0; i < f.Count; i++)
                f[i].text = "바";
            for (int i = 0; i < g.Count; i++)
                g[i].text = "사";
            for (int i = 0; i < h.Count; i++)
                h[i].text = "아";
            // Each loop variable i hides the field i, so the ninth list is reached as this.i; a
            // plain i here would be the loop counter.
            for (int i = 0; i < this.i.Count; i++)
                this.i[i].text = "자";
        }
        else if (Strings.currentLanguage == "Chinese")
        {
            // Chinese uses the formal numerals for one to nine.
            for (int i = 0; i < a.Count; i++)
                a[i].text = "壹";
            for (int i = 0; i < b.Count; i++)
                b[i].text = "贰";
            for (int i = 0; i < c.Count; i++)
                c[i].text = "叁";
            for (int i = 0; i < d.Count; i++)
                d[i].text = "肆";
            for (int i = 0; i < e.Count; i++)
                e[i].text = "伍";
            for (int i = 0; i < f.Count; i++)
                f[i].text = "陆";
            for (int i = 0; i < g.Count; i++)
                g[i].text = "柒";
            for (int i = 0; i < h.Count; i++)
                h[i].text = "捌";
            for (int i = 0; i < this.i.Count; i++)
                this.i[i].text = "玖";
        }
        else if (Strings.currentLanguage == "Japanese")
        {
            // Japanese uses hiragana in their conventional order.
            for (int i = 0; i < a.Count; i++)
                a[i].text = "あ";
            for (int i = 0; i < b.Count; i++)
                b[i].text = "い";
            for (int i = 0; i < c.Count; i++)
                c[i].text = "う";
            for (int i = 0; i < d.Count; i++)
                d[i].text = "え";
            for (int i = 0; i < e.Count; i++)
                e[i].text = "お";
            for (int i = 0; i < f.Count; i++)
                f[i].text = "か";
            for (int i = 0; i < g.Count; i++)
                g[i].text = "き";
            for (int i = 0; i < h.Count; i++)
                h[i].text = "く";
            for (int i = 0; i < this.i.Count; i++)
                this.i[i].text = "け";
        }
        else if (Strings.currentLanguage == "Arabic")
        {
            // Arabic uses the letters in alphabetical order for lists a to i.
            for (int i = 0; i < a.Count; i++)
                a[i].text = "أ";
            for (int i = 0; i < b.Count; i++)
                b[i].text = "ب";
            for (int i = 0; i < c.Count; i++)
                c[i].text = "ت";
            for (int i = 0; i < d.Count; i++)
                d[i].text = "ث";
            for (int i = 0; i < e.Count; i++)
                e[i].text = "ج";
            for (int i = 0; i < f.Count; i++)
                f[i].text = "ح";
            for (int i = 0; i < g.Count; i++)
                g[i].text = "خ";
            for (int i = 0; i < h.Count; i++)
                h[i].text = "د";
            for (int i = 0; i < this.i.Count; i++)
                this.i[i].text = "ذ";
            // Only in this branch do the last slide's labels become the Arabic-Indic digits one to
            // nine.
            for (int i = 0; i < one.Count; i++)
                one[i].text = "١";
            for (int i = 0; i < two.Count; i++)
                two[i].text = "٢";
            for (int i = 0; i < three.Count; i++)
                three[i].text = "٣";
            for (int i = 0; i < four.Count; i++)
                four[i].text = "٤";
            for (int i = 0; i < five.Count; i++)
                five[i].text = "٥";
            for (int i = 0; i < six.Count; i++)
                six[i].text = "٦";
            for (int i = 0; i < seven.Count; i++)
                seven[i].text = "٧";
            for (int i = 0; i < eight.Count; i++)
                eight[i].text = "٨";
            for (int i = 0; i < nine.Count; i++)
                nine[i].text = "٩";
        }
    }
}
