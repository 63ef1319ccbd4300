/*
 * Writes numbers or m:ss times into a Text, can count up to a new value, and can make the text
 * blink.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class TextCounter : MonoBehaviour
{
    [SerializeField] private Text text;

    public bool ColorBlink { get; set; }

    public void Set(int value)
    {
        text.text = value.ToString();
    }

    public void SetAsTime(int seconds)
    {
        // 125 seconds shows 2:05.
        text.text = $"{seconds / 60}:{seconds % 60:00}";
    }

    public void AnimateSet(Pair<int> value)
    {
        StartCoroutine(CountUp(value));
    }

    private IEnumerator CountUp(Pair<int> value)
    {
        // t rises by twice the frame time, so counting takes about half a second; the final Set
        // lands exactly on the new value.
        for (float t = 0; t < 1; t += Time.deltaTime * 2)
        {
            Set(value.Previous + (int)((value.Current - value.Previous) * t));
            yield return null;
        }
        Set(value.Current);
    }

    void Update()
    {
        var color = text.color;
        color.a = ColorBlink && (int)(Time.time * 2) % 2 == 0 ? 0 : 1;
        text.color = color;
    }
}
