using UnityEngine;

public class Analytics_Holder : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject); //bleibt über alle maps erhalten
    }
    public void SendAnalyticsView(string view)
    {
        //kein analytics dienst im projekt, die aufgerufene ansicht wird nur geloggt
        Debug.Log("ANALYTICS VIEW: " + view);
    }
}
