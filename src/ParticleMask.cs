/*
 * Writes a clipping rectangle into a material's _MinX, _MinY, _MaxX and _MaxY floats, taken either
 * from this RectTransform's world corners or from given values.
 */
using UnityEngine;

public class ParticleMask : MonoBehaviour {
    public Material m_Material;

    public void Init()
    {
        Vector3[] corners = new Vector3[4];
        // corners[0] : left-buttom , corners[1] : left-top , corners[2] : right-top , corners[3] : right-buttom         
        (transform as RectTransform).GetWorldCorners(corners);
        // Corners 0 and 2 are opposite, giving the lower-left and upper-right bounds; the values
        // are written once, so Init must run again after the rect moves.
        float minX = corners[0].x;
        float minY = corners[0].y;
        float maxX = corners[2].x;
        float maxY = corners[2].y;

        m_Material.SetFloat("_MinX", minX);
        m_Material.SetFloat("_MinY", minY);
        m_Material.SetFloat("_MaxX", maxX);
        m_Material.SetFloat("_MaxY", maxY);
    }

    public void Init(float MinX, float MaxX, float MinY, float MaxY)
    {
        m_Material.SetFloat("_MinX", MinX);
        m_Material.SetFloat("_MinY", MinY);
        m_Material.SetFloat("_MaxX", MaxX);
        m_Material.SetFloat("_MaxY", MaxY);
    }
}
