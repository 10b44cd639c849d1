using UnityEngine;
using UnityEngine.UI;

//Wird aufgerufen bei Spielstart eines Multiplayerspiels um den Gegnernamen anzuzeigen.

public class DisplayName : MonoBehaviour
{
    public MultiplayerGameUi mpg;
    public string playerName1;
    public string playerName2;

    /// <summary>
    /// Only a participant count of 1 or 2 sets the names; any other count keeps the previous
    /// values.
    /// </summary>
    public void DisplayNames(GP_TBM_Match match) //abhängig von der Teilnehmerzahl wird der jeweilige name angezeigt
    {
        if (match.Participants.Count == 1)
        {
            playerName1 = NameShortener(mpg.myMatch.Participants[0].DisplayName);
            playerName2 = "Automatch";
        }
        else if (match.Participants.Count == 2)
        {
            playerName1 = NameShortener(mpg.myMatch.Participants[0].DisplayName);
            playerName2 = NameShortener(mpg.myMatch.Participants[1].DisplayName);
        }
    }
    public string NameShortener(string name)//kürzt den namen bis zum ersten leerzeichen
    {
        // Example: "Max Muster" becomes "Max". A name without a space, or with a space at index 0,
        // is returned whole.
        int charLocation = name.IndexOf(" ");
        if (charLocation > 0)
        {
            name = name.Substring(0, charLocation);
        }
        return name;
    }
}
