/*
 * Fits the object's x scale to its texture's width-to-height ratio, then applies a uniform Scale.
 */
using System;
[System.Serializable]
public class Texture3D : UnityEngine.MonoBehaviour
{
	public UnityEngine.Texture texture;
	public float Scale;
	public Texture3D() 
	{
		Scale = 1;
	}
	public virtual void  Awake()
	{
		this.renderer.material.mainTexture = texture;
	}
	public virtual void  Start()
	{
		texture = this.renderer.material.mainTexture;
		float textureWidth = texture.width;
		float textureHeight = texture.height;
		UnityEngine.Vector3 scale = transform.localScale;
		// Example: a 256x128 texture with y scale 1 gives x 2; Scale 0.5 then halves every axis.
		scale.x = transform.localScale.y * (textureWidth / textureHeight);
		transform.localScale = scale;
		transform.localScale = transform.localScale * Scale;
	}
}
