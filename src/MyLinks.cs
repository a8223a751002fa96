/*
 * Button handlers, each opening one external page in the system's default browser through
 * Application.OpenURL.
 */
using UnityEngine;

public class MyLinks : MonoBehaviour
{
    //Metodos para abrir nos links
    public void TwitchURL()
    {
        Application.OpenURL("https://www.twitch.tv/elvarex");
    }

    public void DiscordURL()
    {
        Application.OpenURL("https://discord.gg/INVITE_CODE");
    }

    public void GithubURL()
    {
        Application.OpenURL("https://github.com/elvarex/DBD_Killer_Vote_4_Twitch");
    }

    public void CafeURL()
    {
        Application.OpenURL("https://www.paypal.com/donate/?hosted_button_id=YOUR_BUTTON_ID");
    }
}
