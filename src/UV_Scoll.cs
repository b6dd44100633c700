/*
 * Scrolls the first UV channel of a mesh horizontally on each physics step, shifting every u
 * coordinate by x_Speed times the fixed timestep. Two lists are reused between steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class UV_Scoll : MonoBehaviour
{
    public float x_Speed = 0.2f;
    public MeshFilter meshFilter;

    List<Vector2> oldUVList = new List<Vector2>();
    List<Vector2> newUVList = new List<Vector2>();

    void UpdateUV()
    {
        if (x_Speed == 0)
        { //X速度等于0，不需要更新
            return;
        }

        oldUVList.Clear();
        newUVList.Clear();

        //获取网格的uv坐标，返回到oldUVList里
        meshFilter.mesh.GetUVs(0, oldUVList);

        foreach (Vector2 oldUV in oldUVList)
        {
            // At a speed of 0.2 with a 0.02 s step, u grows by 0.004 per step and is never
            // wrapped.
            Vector2 newUVMap = new Vector2(oldUV.x + x_Speed * Time.fixedDeltaTime, oldUV.y);

            newUVList.Add(newUVMap);
        }

        //设置贴图偏移
        meshFilter.mesh.SetUVs(0, newUVList);
    }

    private void FixedUpdate()
    {
        UpdateUV();
    }
}
