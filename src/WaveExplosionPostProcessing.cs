/*
 * Drives a full-screen shader effect. Each left click resets the radius and starts a coroutine
 * that grows it, while OnRenderImage blits every frame through the material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveExplosionPostProcessing : MonoBehaviour
{
    public Material mat;

    protected float _radius;

    /// <summary>
    /// The setter pushes each new value to the material's _Radius, so assigning radius is what
    /// updates the shader.
    /// </summary>
    public float radius { get { return _radius; } set { _radius = value; this.mat.SetFloat("_Radius", this._radius); } }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            this.radius = -0.2f;
            StartCoroutine(this.COPlay(Input.mousePosition));
        }

    }

    private IEnumerator COPlay(Vector2 center)
    {
        float speed = 1.0f / 10;
        
        // Both expressions reduce to 0.5, placing the center in the middle of the screen.
        this.mat.SetFloat("_CenterX", Screen.width * 0.5f / Screen.width);
        this.mat.SetFloat("_CenterY", Screen.height * 0.5f / Screen.height);

        // Growth is 0.1 per second of frame time, so going from -0.2 to 0.6 takes about eight
        // seconds.
        while (this.radius < 0.6f)
        {
            this.radius += Time.deltaTime * speed;
            yield return new WaitForSeconds(0.01f);
            
            Debug.Log(this.radius);
        }
    }
    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Graphics.Blit(src, dest, this.mat);
    }
}
