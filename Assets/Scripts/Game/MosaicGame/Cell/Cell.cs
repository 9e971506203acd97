/*
 * One square of the mosaic grid, holding its true color. OpenCell resolves a guess for the current
 * color into 1, -1 or 0 and reports mistakes to ScreenMosaics. Besides the open flag, the cell
 * keeps per-color marks for "checked empty" and "wrong guess", which SetSpriteByColorId uses to
 * redraw it. All images come from ScreenMosaics.Self.imagesCells by index.
 */
using UnityEngine;

public class Cell : MonoBehaviour
{
    /// <summary>
    /// Indices into imagesCells for the empty mark (CellO) and the wrong-guess mark (CellX).
    /// </summary>
    public static int CellO = 50;
    public static int CellX = 51;
    /// <summary>
    /// Sizes the per-color mark arrays, so color ids must stay below 50.
    /// </summary>
    private const int maxcolors = 50;

    //Позиция ячейки в матрице
    public int x;
    public int y;
    //Цвет ячейки (0 - ничего)
    public int ColorId;
    public Vector3 position;

    private int spriteId;
    private SpriteRenderer sprite;
    private SpriteRenderer spriteBack;
    private Transform sprite_transform;
    private bool opened;
    private bool[] mistakes = new bool[maxcolors]; //массив отмеченных ошибок
    private bool[] empty = new bool[maxcolors]; //массив отметок, что здесь пусто.
    
    void Awake()
    {
        // Relies on child renderer order: index 0 is the back layer and index 1 is the animated
        // front.
        sprite = GetComponentsInChildren<SpriteRenderer>()[1];
        spriteBack = GetComponentsInChildren<SpriteRenderer>()[0];
        sprite_transform = sprite.transform;
        SetOpened = false;
    }

    public void Restart(int _color_id)
    {
        SetOpened = false;
        mistakes = new bool[maxcolors];
        empty = new bool[maxcolors];
        SetSpriteByColorId(_color_id, false);
    }

    //Открыта ли ячейка
    public bool IsOpened { get { return opened; } }

    //Сеттер
    public bool SetOpened
    {
        set
        {
            opened = value;
        }
    }

    //Установка параметров ячейки
    public void SetCell(int _x, int _y, int _color_id)
    {
        x = _x;
        y = _y;
        ColorId = _color_id;
    }

    public int OpenCell(int _color_id, bool _is_left, bool _is_bonus = false)
    {
        // If the cell is already resolved for this color, nothing changes and 0 is returned.
        if (IsOpened || empty[_color_id] || mistakes[_color_id]) return 0;

        // A bonus reveal opens or marks the cell without scoring and without counting a mistake.
        if (_is_bonus)
        {
            if (ColorId == _color_id)
            {
                SetOpened = true;
                PrintSprite(ColorId);
            }
            else
            {
                empty[_color_id] = true;
                PrintSprite(CellO);
            }
            TweenScaleDown();
            return 0;
        }

        if (ColorId == _color_id)
        {
            SetOpened = true;
            PrintSprite(ColorId);
            TweenScaleDown();
            // _is_left claims the cell has this color. A right-click on a matching cell still
            // opens it but costs a mistake.
            if (_is_left) return 1;
            else
            {
                ScreenMosaics.Self.AddMistake();
                return -1;
            }
        }
        else if (ColorId != _color_id)
        {
            // For a wrong color, a left-click marks X and costs a mistake, while a right-click
            // marks O and scores 1.
            if (_is_left)
            {
                PrintSprite(CellX);
                mistakes[_color_id] = true;
                TweenScaleDown();
                ScreenMosaics.Self.AddMistake();
                return -1;
            }
            else
            {
                PrintSprite(CellO);
                empty[_color_id] = true;
                TweenScaleDown();
                return 1;
            }
        }

        return 0;
    }

    public void OpenCheat()
    {
        PrintSprite(ColorId == 0 ? CellO : ColorId);
    }

    public void OpenDel()
    {
        PrintSprite(ColorId == 0 ? CellO : ColorId);
    }

    public void SetSpriteByColorId(int _color_id, bool _empty = false)
    {
        // Priority is the opened color, then O, then X for the given color. _empty records and
        // shows an O; otherwise the blank image 0 is shown.
        if (opened)
            PrintSprite(ColorId);
        else if (empty[_color_id])
            PrintSprite(CellO);
        else if (mistakes[_color_id])
            PrintSprite(CellX);
        else if (_empty)
        {
            empty[_color_id] = true;
            PrintSprite(CellO);
        }
        else
            PrintSprite(0);
    }

    private void SetBase()
    {
        spriteBack.sprite = null;
        sprite_transform.localScale = new Vector3(1, 1);
        sprite.sortingOrder = 5;
    }

    private void TweenScaleDown()
    {
        sprite.sprite = ScreenMosaics.Self.imagesCells[spriteId];
        spriteBack.sprite = ScreenMosaics.Self.imagesCells[spriteId];
        // The front starts at half size and is drawn above its neighbours (order 10) while it
        // springs back to full size over 0.7 s. SetBase then drops it to order 5 and clears the
        // back copy.
        sprite_transform.localScale = new Vector3(0.5f, 0.5f);
        sprite.sortingOrder = 10;
        LeanTween.scale(sprite.gameObject, new Vector3(1f, 1f), 0.7f).setEaseOutElastic().setOnComplete(SetBase);
    }

    private void PrintSprite(int _id)
    {
        // Remembered so that TweenScaleDown can put the same image in both layers; PrintSprite
        // must therefore run before it.
        spriteId = _id;
        sprite.sprite = ScreenMosaics.Self.imagesCells[_id];
    }
}
