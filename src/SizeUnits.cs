/// <summary>
/// Byte-size units for Utils.GetConvertedByteString; each is 1024 times the one before.
/// </summary>
public enum SizeUnits
{
    Byte,
    KB,
    MB,
    GB
}
