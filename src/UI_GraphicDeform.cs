/*
 * Draws a textured quad whose four corners can be placed freely, so the texture stretches to any
 * four-sided shape. The corners are given as fractions of the rect's size and scaled into local
 * units when the mesh is rebuilt. The full texture is mapped corner to corner.
 */
using UnityEngine;
using UnityEngine.UI;

// 歪ませられるImageコンポーネント
[RequireComponent(typeof(CanvasRenderer), typeof(RectTransform))]
public class UI_GraphicDeform : Graphic
{
    public Texture texture;
    /// <summary>
    /// The corners go counterclockwise from bottom left. The defaults span a rect centred on the
    /// pivot.
    /// </summary>
    public Vector3 pos1 = new Vector3(-0.5f, -0.5f);
    public Vector3 pos2 = new Vector3(0.5f, -0.5f);
    public Vector3 pos3 = new Vector3(0.5f, 0.5f);
    public Vector3 pos4 = new Vector3(-0.5f, 0.5f);
    public override Texture mainTexture
    {
        get
        {
            return texture;
        }
    }
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();

        // 各点の位置を、矩形の横サイズ、縦サイズに合わせて調節
        Vector3 vec1 = pos1;
        // Example: sizeDelta (200, 100) turns (-0.5, -0.5) into (-100, -50). sizeDelta equals the
        // rect's size only when its anchors meet at one point.
        vec1.Scale(rectTransform.sizeDelta);
        Vector3 vec2 = pos2;
        vec2.Scale(rectTransform.sizeDelta);
        Vector3 vec3 = pos3;
        vec3.Scale(rectTransform.sizeDelta);
        Vector3 vec4 = pos4;
        vec4.Scale(rectTransform.sizeDelta);

        // 各点の情報を作成
        UIVertex v1 = UIVertex.simpleVert;
        v1.position = vec1;
        v1.color = color;
        // The UVs pin the texture's corners to the points in the same order, so moving a point
        // drags its corner of the image with it.
        v1.uv0 = new Vector2(0f, 0f);

        UIVertex v2 = UIVertex.simpleVert;
        v2.position = vec2;
        v2.color = color;
        v2.uv0 = new Vector2(1f, 0f);

        UIVertex v3 = UIVertex.simpleVert;
        v3.position = vec3;
        v3.color = color;
        v3.uv0 = new Vector2(1f, 1f);

        UIVertex v4 = UIVertex.simpleVert;
        v4.position = vec4;
        v4.color = color;
        v4.uv0 = new Vector2(0f, 1f);

        // VertexHelperに、各点と各三角形の情報を登録
        vh.AddUIVertexQuad(new UIVertex[] { v1, v2, v3, v4 });
    }
}
