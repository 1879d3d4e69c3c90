// Replacement for the 2D terrain editor asset (TerrainEditor2D): makes a random hilly surface
// and writes it to the object's EdgeCollider2D. Not the asset's code; there is no mesh here.
using UnityEngine;

public class TerrainEditor2D : MonoBehaviour
{
    public Material MainMaterial;
    public Material CapMaterial;
    public float RndAmplitude;
    public int RndHillsCount;
    public float RndHeight;

    /// <summary>Width of a segment, which ends at the object's x.</summary>
    const float Width = 50f, VertexStep = 0.5f;

    public void RandomizeTerrain()
    {
        Randomize(RndHeight);
    }

    /// <summary>Starts at the previous segment's last vertex, so the seam has no step.</summary>
    public void RandomizeTerrain(Vector3 lastVertex)
    {
        Randomize(lastVertex.y - transform.position.y);
    }

    public Vector3 GetLastVertexPos()
    {
        Vector2[] points = GetComponent<EdgeCollider2D>().points;
        return transform.position + (Vector3)points[points.Length - 1];
    }

    // Crests and troughs alternate around RndHeight, joined by cosine curves.
    void Randomize(float startHeight)
    {
        int count = RndHillsCount * 2;
        float[] heights = new float[count + 1];
        heights[0] = startHeight;
        for (int k = 1; k <= count; k++)
            heights[k] = RndHeight + (k % 2 == 1 ? 1 : -1) * Random.Range(0.1f, 0.5f) * RndAmplitude;
        int vertices = (int)(Width / VertexStep) + 1;
        Vector2[] points = new Vector2[vertices];
        float span = Width / count;
        for (int i = 0; i < vertices; i++)
        {
            float x = i * VertexStep;
            int k = System.Math.Min((int)(x / span), count - 1);
            float f = (1 - System.MathF.Cos((x - k * span) / span * System.MathF.PI)) / 2;
            points[i] = new Vector2(x - Width, heights[k] + (heights[k + 1] - heights[k]) * f);
        }
        GetComponent<EdgeCollider2D>().points = points;
    }
}
