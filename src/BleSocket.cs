using UnityEngine;

public class BleSocket : MonoBehaviour
{
    /// <summary>
    /// Static, so the flags are shared by every instance.
    /// </summary>
    public static bool IsDeviceConnected; /* Ble 연결 유무에 따른 값 */
    public static bool IsEventListening; /* Ble 센서 이벤트 리스너 등록 유무에 따른 값 */

    [SerializeField] private BleData bleData; /* Ble Device 설정 */
    [SerializeField] private BleProtocalData bleProtocalData; /* Ble Protocal 설정 - 값 전송용 커멘드에 대한 정의 집합*/

    /// <summary>
    /// Static handle that other code uses to reach the socket.
    /// </summary>
    public static BleSocket Instance;
}
