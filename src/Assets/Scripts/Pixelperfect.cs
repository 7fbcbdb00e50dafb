/*
 * Sets the object's scale in the editor so its texture is shown at native pixel size against a
 * 768-pixel-high reference.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Pixelperfect : MonoBehaviour
{

    public Vector2 DesiredResolution; //Like digging the virtual behind...
    public bool Auto = true;
    public float originalWidth = 0, originalHeight = 0;
    public float animationFrames = 1;
    public float Size = 1;
    public float aspect;

    // Update is called once per frame
    public virtual void Update()
    {
        // In play mode it disables itself on the first frame and leaves the scale baked in the
        // editor.
        if (Application.isPlaying ) {
            //Done automatically at editor time, but no need/can't at runtime
            enabled = false;
            return;
        }
        // Unparenting makes the assigned scale a world scale, and Unity keeps it when the parent
        // is restored.
        Transform parent = transform.parent;
        transform.parent = null;


        float VirtualHeight = Globals.ScreenHeight;
        float VirtualWidth = Globals.VirtualResolutionChange;

        //The hell with virtual resolutions, I'm going native
        VirtualHeight = Screen.height;
        VirtualWidth = VirtualHeight / 1024;
        
        if (DesiredResolution.y > 0) {
            VirtualHeight = DesiredResolution.y;
        }

		// These are the values the sizing uses.
		VirtualHeight = 768;
		VirtualWidth = 1024;


        if (Auto)
        {
            originalWidth = renderer.sharedMaterial.mainTexture.width;
            originalHeight = renderer.sharedMaterial.mainTexture.height;
        }

        float SourcePixelsPerUnit = (originalHeight) / VirtualHeight;

        aspect = originalWidth / originalHeight;
		Vector3 f = transform.localScale;
		// A 256×128 texture with 4 frames and Size 1 gives y = 128/768 ≈ 0.167 and x = 256/4/768 ≈
		// 0.083.
		f.y = 1 / VirtualHeight * originalHeight * Size;
		transform.localScale = f;

		Vector3 f2 = transform.localScale;
        f2.x = 1 /VirtualHeight * originalWidth / animationFrames * Size;
		transform.localScale = f2;

        transform.parent = parent;

    }

}
