/// <summary>
/// Counts finished downloads against an expected total; a single failed result keeps success false,
/// and success also needs the count to equal the total exactly.
/// </summary>
public class IVDownloadFlag
{
    int _donwloadMaxCount = 0;
    int _donwloadCount = 0;
    bool _success = true;

    public IVDownloadFlag(int downloadCount)
    {
        _donwloadMaxCount = downloadCount;
    }

    public bool DownloadSuccess { get { return _donwloadMaxCount == _donwloadCount && _success; } }
    public bool Downloading { get { return _donwloadCount < _donwloadMaxCount; } }

    public void SetDownloadFlag(bool success)
    {
        _success &= success;
        _donwloadCount++;
    }
}
