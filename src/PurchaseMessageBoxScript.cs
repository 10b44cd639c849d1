/*
 * Handles the purchase dialog's buttons. Each plays the click sound and fires the animator's
 * purchaseStop trigger. The buy buttons then start the in-app purchase of their product, but only
 * after the click clip has finished.
 */
using UnityEngine;
using System.Collections;

public class PurchaseMessageBoxScript : MonoBehaviour {

    public Animator anim;

    public AudioClip clickClip;
    public AudioSource audioSource;

    // Purchase game: Click on button
    public void BuyButton() {
        StartCoroutine(WaitforClickSound("buybutton"));
    }

    // Purchase small package: Click on button
    public void BuyButton_small() {
        StartCoroutine(WaitforClickSound("buybutton_small"));
    }

    /// <summary>
    /// The trigger and the purchase call run only after the clip length has passed; the string key
    /// picks the product, and an unknown key buys nothing.
    /// </summary>
    IEnumerator WaitforClickSound(string methodname)
    {
        audioSource.Play();
        yield return new WaitForSeconds(clickClip.length);
        anim.SetTrigger ("purchaseStop");
        switch (methodname)
        {
            case "buybutton":
                InAppPurchase.purchase(InAppPurchase.MULTIPLAYER);
                
                break;
            case "buybutton_small":
                InAppPurchase.purchase(InAppPurchase.MULTIPLAYER_PACK_SMALL);
                break;
          default:
                Debug.Log("WRONG METHODNAME");
                break;
        }
    }

    // No Purchase game: Click on button
    public void DeclineButton() {
        audioSource.Play();
        anim.SetTrigger ("purchaseStop");
    }
}
