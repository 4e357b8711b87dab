using UnityEngine;

/// <summary>
/// Particle sorting a 取自於 plugins
/// 為法讀取 addtional layer 故可使用prefab自定義的layer進行sorting
/// </summary>
public class dParticle : MonoBehaviour {

    public string LayerName;
    public int RenderQueue;

	// Use this for initialization
	void Start () {
        // Uses the particle system's renderer, otherwise a ParticleRenderer, then sets its sorting
        // layer.
        Renderer render = null;
        if (particleSystem != null)
        {
            render = renderer;
        }
        else
        {
            render = GetComponent<ParticleRenderer>();
        }

        if (render != null)
        {
            render.sortingLayerName = LayerName;
            // Adds the offset to the existing render queue and does not replace it; getting
            // .material makes a per-renderer copy.
            render.material.renderQueue += RenderQueue;
        }
    }
	

}
