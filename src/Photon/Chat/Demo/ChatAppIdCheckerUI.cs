/*
 * Each frame, writes a red warning into Description while the chat AppId in the Photon server
 * settings is empty, and an empty string otherwise.
 */
namespace Photon.Chat.Demo
{
    using UnityEngine;
    using UnityEngine.UI;
    using Photon.Pun;

    /// <summary>
    /// Update also runs in edit mode, so the text follows the settings outside play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class ChatAppIdCheckerUI : MonoBehaviour
    {
        public Text Description;
        public bool WizardOpenedOnce = false;

        public void Update()
        {
            string d = string.Empty;

            if (string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat))
            {
                d = "<Color=Red>WARNING:</Color>\nPlease setup a Chat AppId in the PhotonServerSettings file.";
            }

            Description.text = d;
        }
    }
}
