/*
 * Shows Title followed by progress as a whole percent; progress 0.25 shows 25%.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingIndicatorBar : MonoBehaviour
{
    public string Title { get; set; }

    public void Set(float progress)
    {
        GetComponent<Text>().text = $"{Title} {(int)(progress * 100)}%";
    }
}
