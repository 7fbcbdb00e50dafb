/*
 * Closes the object after a click: it plays the click sound and fades the screen, then destroys
 * the object 0.1 s after the fade time.
 */
using UnityEngine;
using System.Collections;

public class OnClickDestroy : MonoBehaviour
{

    public bool clicked = false;

    public virtual IEnumerator OnClicked()
    {
        // Later clicks do nothing while the close is running.
        if (!clicked)
        {
            clicked = true;
            ((MainGame)GameObject.Find("MainGame").GetComponent(typeof(MainGame))).PlayClick();
            MainGame.FadeOut();
            yield return new WaitForSeconds(Globals.FadeOutTime);
            Destroy(gameObject, 0.1f);
            yield return new WaitForSeconds(Globals.FadeOutTime);
        }
    }
}
