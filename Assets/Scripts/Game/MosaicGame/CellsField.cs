/*
 * Builds the finished picture as one texture. It loads a field sprite named after the grid size,
 * copies cell images from the atlas into it one cell at a time, and Apply commits the batch.
 */
using UnityEngine;

public class CellsField : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer field;

    private int width; // px sprite полная ширина
    private int CellSize; // px sprite ширина ячейки
    
    [HideInInspector]
    public static CellsField Self;

    void Start()
    {
        Self = this;
        CellSize = (int)(ScreenMosaics.CellSize * 100f);
    }

    public void CreateField(float _x, float _y, int _w, int _h)
    {
        width = _w;
        field.transform.position = new Vector3(_x, _y);
        field.color = new Color(1, 1, 1, 0);
        field.sprite = Resources.Load<Sprite>("field_" + Reg.Matrix_X + "x" + Reg.Matrix_Y);

        field.enabled = true;
    }

    public void StampCell(int _x, int _y, int _id)
    {
        // Texture rows count from the bottom, so grid row 0 lands at the top. With Matrix_Y 10 and
        // CellSize 50, row 0 goes to y 450.
        int x = width - (Reg.Matrix_X - _x) * CellSize;
        int y = (Reg.Matrix_Y - _y - 1) * CellSize;

        int cell_x = (_id % 26) * CellSize;
        // The atlas has 26 cells per row, and ids below 26 come from the upper row. For example,
        // id 30 is read at x = 4 cells, y = 0.
        int cell_y = (_id / 26 == 0 ? CellSize : 0);

        Graphics.CopyTexture(ScreenMosaics.Self.imagesCells[0].texture, 0, 0, cell_x, cell_y, CellSize, CellSize, field.sprite.texture, 0, 0, x, y);
    }

    public void Apply()
    {
        field.sprite.texture.Apply();
    }
}
