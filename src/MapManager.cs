/*
 * Keeps terrain segments 50 units apart ahead of the player by moving the leftmost one past the
 * rightmost. Start clones the template four times, and Update recycles list entry 0 once the
 * player enters the last segment's span. Each new shape is seeded from the last element's final
 * vertex so the ground joins up, which relies on the list staying ordered left to right.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapManager : MonoBehaviour
{
    private static MapManager _instance;
    /// <summary>
    /// Set in Awake, so it is null until this component has woken; an instance that wakes later
    /// replaces it.
    /// </summary>
    public static MapManager _Instance
    {
        get
        {
            return _instance;
        }
    }

    public Transform playerTR;
    public List<TerrainEditor2D> terrainList = new List<TerrainEditor2D>();
    public GameObject currTerrain;

    private bool isInit;
    /// <summary>
    /// Holds the x of the rightmost segment; InitMap leaves it at 200 after four steps of 50.
    /// </summary>
    private Vector3 nextTerrainPos;

    public Transform startPointTR;
    private LayerMask mask = 0x100; //第9层

    private void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        InitMap();
    }

    public void InitMap()
    {
        for (int i = 0; i < 4; i++)
        {
            nextTerrainPos.x += 50f;
            GenerateNextTerrain2D(nextTerrainPos);
        }

        isInit = true;
    }

    void Update()
    {
        if (isInit)
        {
            // Example: after InitMap the last segment sits at 200, so crossing x = 150 moves one
            // segment to 250.
            if (playerTR.position.x > (nextTerrainPos.x - 50f))
            {
                nextTerrainPos.x += 50f;
                ResetListOrder(nextTerrainPos);
            }
        }
    }

    /// <summary>
    /// The template is updated too, so segments cloned later start with the new materials; child 0
    /// of each segment must carry the cap renderer.
    /// </summary>
    public void SetCurrTerrain(OneSceneData data)
    {
        TerrainEditor2D editor2D = currTerrain.GetComponent<TerrainEditor2D>();
        editor2D.MainMaterial = data.mapMaterial;
        editor2D.CapMaterial = data.capMaterial;

        editor2D.GetComponent<MeshRenderer>().material = data.mapMaterial;
        editor2D.transform.GetChild(0).GetComponent<MeshRenderer>().material = data.capMaterial;

        for (int i = 0; i < terrainList.Count; i++)
        {
            terrainList[i].MainMaterial = data.mapMaterial;
            terrainList[i].CapMaterial = data.capMaterial;
            terrainList[i].GetComponent<MeshRenderer>().material = data.mapMaterial;
            terrainList[i].transform.GetChild(0).GetComponent<MeshRenderer>().material = data.capMaterial;
        }
    }

    private void GenerateNextTerrain2D(Vector3 terrainPos)
    {
        GameObject terrainClone = Instantiate(currTerrain, terrainPos, Quaternion.identity, transform);
        TerrainEditor2D editor2D = terrainClone.GetComponent<TerrainEditor2D>();
        editor2D.RndAmplitude = 6;
        editor2D.RndHillsCount = 6;
        editor2D.RndHeight = 26;

        if (terrainList.Count > 0)
        {
            editor2D.RandomizeTerrain(terrainList[terrainList.Count - 1].GetLastVertexPos());
        }
        else
        {
            editor2D.RandomizeTerrain();
        }

        terrainList.Add(editor2D);
    }

    public void ResetListOrder(Vector3 pos)
    {
        // Needs a non-empty list; the seed is read from the current last element before the list
        // is reordered.
        TerrainEditor2D editor2D = terrainList[0];
        editor2D.transform.position = pos;
        editor2D.RandomizeTerrain(terrainList[terrainList.Count - 1].GetLastVertexPos());

        terrainList.RemoveAt(0);

        terrainList.Add(editor2D);
    }

    public void ResetMap()
    {
        nextTerrainPos = Vector3.zero;
        for (int i = 0; i < terrainList.Count; i++)
        {
            // Segments go to 0, 50, 100 and so on, so nextTerrainPos ends at the last one and
            // Update's trigger line moves with it.
            nextTerrainPos.x = i * 50;
            terrainList[i].transform.position = nextTerrainPos;
            if ((i - 1)>= 0)
            {
                terrainList[i].RandomizeTerrain(terrainList[i - 1].GetLastVertexPos());
            }
            else
            {
                terrainList[i].RandomizeTerrain();
            }
        }

        var hit = Physics2D.Raycast(startPointTR.position, Vector2.down, float.PositiveInfinity, mask);
        if (hit)
        {
            // Placed 0.6 above the hit point; if the ray hits no ground, the player is not moved.
            playerTR.position = new Vector3(hit.point.x, hit.point.y + 0.6f, 0);
        }
    }

    public void SetTerrainCollision(bool enable)
    {
        for(int i = 0; i < terrainList.Count; i++)
        {
            terrainList[i].gameObject.GetComponent<EdgeCollider2D>().enabled = enable;
        }
    }
}
