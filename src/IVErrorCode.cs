/// <summary>
/// Error codes raised through IVErrorEventChannelSO and shown to the user by name, e.g. "[E101]".
/// Each value is the number in its name.
/// </summary>
public enum IVErrorCode
{
    E101 = 101,
    E102 = 102,
    E103 = 103,
    E104 = 104,
    E105 = 105,

    E201 = 201,
    E202 = 202,
    E203 = 203,
    E204 = 204,
    E205 = 205,

    E301 = 301,
    E302 = 302,
    E304 = 304,

    E401 = 401,
    E402 = 402,
    E403 = 403,
    E404 = 404,
    E405 = 405,
    E406 = 406,
    E407 = 407,
    E408 = 408,

    E501 = 501,
    E502 = 502,

    E601 = 601,
    E602 = 602
}
