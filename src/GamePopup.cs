/*
 * Popup that stops the game while open and, when it carries a Text, shows the match reward. Each
 * button handler destroys the popup first, then resumes play or asks GameController to load the
 * menu, restart or go on.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePopup : MonoBehaviour, IAbstractPopup
{
    public void Open()
    {
        GameController.Instance.isGameRuning.Value = false;
        var rewardText = GetComponent<Text>();
        if (rewardText) rewardText.text = GameController.Instance.rewardInMatch.ToString();
    }

    public void Close()
    {
        Destroy(gameObject);
        GameController.Instance.isGameRuning.Value = true;
    }

    public void Menu(bool goInShop)
    {
        Destroy(gameObject);
        GameController.Instance.LoadMenu(goInShop);
    }

    public void Restart()
    {
        Destroy(gameObject);
        GameController.Instance.LoadRestart();
    }

    public void Next()
    {
        Destroy(gameObject);
        GameController.Instance.LoadNext();
    }
}
