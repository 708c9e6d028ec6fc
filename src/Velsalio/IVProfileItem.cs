/*
 * Fills a profile row with a nickname and icon and tints the login marker by login state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VELSALIO
{
    public class IVProfileItem : MonoBehaviour
    {
        public Image _icon;
        public Image _loginIcon;
        public TMP_Text _nickname;

        public void Set(string nickname, Sprite img, bool isLogin = true)
        {
            _nickname.text = nickname;
            _icon.sprite = img;
            // Logged-in rows get a green tint; all others get a grey-blue tint, both fully opaque.
            if(isLogin == true)
            {
                _loginIcon.color = new Color32(0, 165, 80, 255);
            }
            else
            {
                _loginIcon.color = new Color32(104, 126, 138, 255);
            }
        }
    }
}
