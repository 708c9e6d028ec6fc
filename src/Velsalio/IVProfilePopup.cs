/*
 * Declares a popup with no members beyond IVBasePopup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VELSALIO
{
    public class IVProfilePopup : IVBasePopup
    {
    }
}
