// Array - Deque
public static class IVDeque
{
    /// <summary>
    /// _arr holds _size rows of four slots each: 0 colour, 1 alpha, 2 water and 3 depth, matching
    /// the Insert method names. _cnt is the next row that the sequential inserts fill.
    /// </summary>
    static byte[,][] _arr;
    static int _cnt, _size;

    /// <summary>
    /// Must run before any other call, since _arr is null until then; calling it again drops all
    /// stored rows.
    /// </summary>
    public static void Init(int size)
    {
        _arr = new byte[size, 4][];
        _cnt = 0;
        _size = size;
    }

    /// <summary>
    /// Sequential filling writes row _cnt in the order colour and alpha, then water, then depth.
    /// Only InsertDepth advances _cnt, so a row is committed when its depth arrives. Once _cnt
    /// reaches _size, these calls do nothing.
    /// </summary>
    public static void InsertColorAlpha(byte[] val, byte[] val2) 
    {
        if (_cnt == _size)
            return;

        // Each insert stores a clone, so later changes to the caller's array do not reach the
        // stored row.
        _arr[_cnt, 0] = (byte[])val.Clone();
        _arr[_cnt, 1] = (byte[])val2.Clone();
    }
    public static void InsertWater(byte[] val3) 
    {
        if (_cnt == _size)
            return;

        _arr[_cnt, 2] = (byte[])val3.Clone();
    }

    public static void InsertDepth(byte[] val4) 
    {
        if (_cnt == _size)
            return;
        
        _arr[_cnt, 3] = (byte[])val4.Clone();
        _cnt++;
    }

    //-------------------------------------------------

    public static void InsertColorAlpha(byte[] val, byte[] val2, int setCnt)
    {
        // Indexed inserts write the given row without touching _cnt; an index at or above _size is
        // ignored, while a negative index throws.
        if (setCnt >= _size)
            return;

        _arr[setCnt, 0] = (byte[])val.Clone();
        _arr[setCnt, 1] = (byte[])val2.Clone();
    }

    public static void InsertColor(byte[] val, int setCnt)
    {
        if (setCnt >= _size)
            return;

        _arr[setCnt, 0] = (byte[])val.Clone();
    }

    public static void InsertAlpha(byte[] val2, int setCnt)
    {
        if (setCnt >= _size)
            return;

        _arr[setCnt, 1] = (byte[])val2.Clone();
    }

    public static void InsertWater(byte[] val3, int setCnt)
    {
        if (setCnt >= _size)
            return;

        _arr[setCnt, 2] = (byte[])val3.Clone();
    }

    public static void InsertDepth(byte[] val4, int setCnt)
    {
        if (setCnt >= _size)
            return;

        _arr[setCnt, 3] = (byte[])val4.Clone();
    }

    //-------------------------------------------------

    public static void InsertFrontColorAlpha(byte[] val, byte[] val2)
    {
        // Front inserts shift one slot kind toward higher rows, dropping the last row's value, and
        // put the new clone in row 0. Shifted arrays are moved, not copied, and the other slot
        // kinds stay where they are.
        for (int i = _size - 1; i > 0; i--)
        {
            _arr[i, 0] = _arr[i - 1, 0];
            _arr[i, 1] = _arr[i - 1, 1];
        }
        
        _arr[0, 0] = (byte[])val.Clone();
        _arr[0, 1] = (byte[])val2.Clone();
    }

    public static void InsertFrontColor(byte[] val)
    {
        for (int i = _size - 1; i > 0; i--)
        {
            _arr[i, 0] = _arr[i - 1, 0];
        }

        _arr[0, 0] = (byte[])val.Clone();
    }

    public static void InsertFrontAlpha(byte[] val2)
    {
        for (int i = _size - 1; i > 0; i--)
        {
            _arr[i, 1] = _arr[i - 1, 1];
        }

        _arr[0, 1] = (byte[])val2.Clone();
    }

    public static void InsertFrontWater(byte[] val3)
    {
        for (int i = _size - 1; i > 0; i--)
        {
            _arr[i, 2] = _arr[i - 1, 2];
        }

        _arr[0, 2] = (byte[])val3.Clone();
    }

    public static void InsertFrontDepth(byte[] val4)
    {
        for (int i = _size - 1; i > 0; i--)
        {
            _arr[i, 3] = _arr[i - 1, 3];
        }

        _arr[0, 3] = (byte[])val4.Clone();
    }

    public static void InsertRearColorAlpha(byte[] val, byte[] val2)
    {
        // Rear inserts shift toward row 0, dropping row 0's value, and write the new clone into
        // row 6, which needs _size of at least 7; with _size 7, row 6 is the last row.
        for (int i = 0; i < _size-1; i++)
        {
            _arr[i, 0] = _arr[i + 1, 0];
            _arr[i, 1] = _arr[i + 1, 1];
        }

        _arr[6, 0] = (byte[])val.Clone();
        _arr[6, 1] = (byte[])val2.Clone();
    }

    public static void InsertRearColor(byte[] val)
    {
        for (int i = 0; i < _size - 1; i++)
        {
            _arr[i, 0] = _arr[i + 1, 0];
        }

        _arr[6, 0] = (byte[])val.Clone();
    }

    public static void InsertRearAlpha(byte[] val2)
    {
        for (int i = 0; i < _size - 1; i++)
        {
            _arr[i, 1] = _arr[i + 1, 1];
        }

        _arr[6, 1] = (byte[])val2.Clone();
    }

    public static void InsertRearWater(byte[] val3)
    {
        for (int i = 0; i < _size - 1; i++)
        {
            _arr[i, 2] = _arr[i + 1, 2];
        }

        _arr[6, 2] = (byte[])val3.Clone();
    }

    public static void InsertRearDepth(byte[] val4)
    {
        for (int i = 0; i < _size - 1; i++)
        {
            _arr[i, 3] = _arr[i + 1, 3];
        }

        _arr[6, 3] = (byte[])val4.Clone();
    }

    public static byte[] GetFrontColor()
    {
        // Front reads take row 2 and rear reads take row 4, so with seven rows a value reaches the
        // front read after two more front inserts. The getters return the stored array itself, so
        // a caller's changes alter the deque.
        return _arr[2, 0];
    }

    public static byte[] GetFrontAlpha()
    {
        return _arr[2, 1];
    }

    public static byte[] GetFrontWater()
    {
        return _arr[2, 2];
    }

    public static byte[] GetFrontDepth()
    {
        return _arr[2, 3];
    }

    public static byte[] GetRearColor()
    {
        return _arr[4, 0];
    }

    public static byte[] GetRearAlpha()
    {
        return _arr[4, 1];
    }

    public static byte[] GetRearWater()
    {
        return _arr[4, 2];
    }

    public static byte[] GetRearDepth()
    {
        return _arr[4, 3];
    }
}
