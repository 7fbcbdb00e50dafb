/*
 * Caches the MainGame component of the object named MainGame at Start; OnOKClicked destroys this
 * whole game object, components included.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class HelpRespondToOK : UnityEngine.MonoBehaviour
{
    public MainGame mainGameScript;
    public virtual void Start()
    {
        mainGameScript = ((MainGame)UnityEngine.GameObject.Find("MainGame").GetComponent(typeof(MainGame)));
    }
    public virtual void OnOKClicked()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }
    public virtual void Main()
    {
    }
}
