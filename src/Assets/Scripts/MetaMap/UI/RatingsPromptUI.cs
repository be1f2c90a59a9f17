/*
 * Shows and hides its own prompt panel; GoToRatingsPage opens the app's store listing and then
 * closes the panel.
 */
using UnityEngine;

public class RatingsPromptUI : MonoBehaviour
{

    public void OpenPrompt()
    {
        this.gameObject.SetActive(true);
    }

    public void GoToRatingsPage()
    {
        Application.OpenURL("market://details?id=com.example.sprintgame");
        this.gameObject.SetActive(false);
    }

    public void ClosePrompt()
    {
        this.gameObject.SetActive(false);
    }

}
