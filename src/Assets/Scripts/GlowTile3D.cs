/*
 * Sizes this object in Awake to the board's icon dimensions and records the resulting local scale.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class GlowTile3D : UnityEngine.MonoBehaviour
{
    private float IconActualSize;
    public UnityEngine.Vector3 scale;
    public virtual void Awake()
    {
        UnityEngine.Vector3 scaleZ = this.transform.localScale;
        // x and z both take GameBoard.icon3DWidth and y takes icon3DHeight, read only at Awake, so
        // later changes to those values are not applied.
        scaleZ.z = GameBoard.icon3DWidth;
        this.transform.localScale = scaleZ;
        UnityEngine.Vector3 scaleX = this.transform.localScale;
        scaleX.x = GameBoard.icon3DWidth;
        this.transform.localScale = scaleX;
        UnityEngine.Vector3 scaleY = this.transform.localScale;
        scaleY.y = GameBoard.icon3DHeight;
        this.transform.localScale = scaleY;
        scale = this.transform.localScale;
    }
    public virtual void Main()
    {
    }
}
