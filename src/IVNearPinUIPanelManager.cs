using UnityEngine;

#if IV_DEBUG_ON

public class IVNearPinUIPanelManager : MonoBehaviour
{
   
}

#endif
