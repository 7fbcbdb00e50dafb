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
        float t = GameBoard.icon3DWidth;
        UnityEngine.Vector3 scaleZ = this.transform.localScale;
        scaleZ.z = t;
        this.transform.localScale = scaleZ;
        float t_0 = GameBoard.icon3DWidth;
        UnityEngine.Vector3 scaleX = this.transform.localScale;
        scaleX.x = t_0;
        this.transform.localScale = scaleX;
        float t_1 = GameBoard.icon3DHeight;
        UnityEngine.Vector3 scaleY = this.transform.localScale;
        scaleY.y = t_1;
        this.transform.localScale = scaleY;
        scale = this.transform.localScale;
    }
    public virtual void Main()
    {
    }
}
