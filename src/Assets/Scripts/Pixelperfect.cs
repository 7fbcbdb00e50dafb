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
        bool yeah = true;

        if (Application.isPlaying ) {
            //Done automatically at editor time, but no need/can't at runtime
            enabled = false;
            return;
        }
        Transform bleh = transform.parent;
        transform.parent = null;


        float VirtualHeight = Globals.ScreenHeight;
        float VirtualWidth = Globals.VirtualResolutionChange;

        //The hell with virtual resolutions, I'm going native
        VirtualHeight = Screen.height;
        VirtualWidth = VirtualHeight / 1024;
        
        if (DesiredResolution.y > 0) {
            VirtualHeight = DesiredResolution.y;
        }

		VirtualHeight = 768;
		VirtualWidth = 1024;


        if (Auto == yeah)
        {
            originalWidth = renderer.sharedMaterial.mainTexture.width;
            originalHeight = renderer.sharedMaterial.mainTexture.height;
        }

        float SourcePixelsPerUnit = (originalHeight) / VirtualHeight;

        aspect = originalWidth / originalHeight;
		float tempVar = 1 / VirtualHeight * originalHeight * Size;

		Vector3 f = transform.localScale;
		f.y = tempVar;
		transform.localScale = f;

		float tempVar2 = 1 /VirtualHeight * originalWidth / animationFrames * Size;

		Vector3 f2 = transform.localScale;
        f2.x = tempVar2;
		transform.localScale = f2;

        transform.parent = bleh;

    }

}
