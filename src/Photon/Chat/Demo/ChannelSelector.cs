namespace Photon.Chat.Demo
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// Simple script component to set a channel name and handle clicks to select the channel.
    /// </summary>
    /// <remarks>
    /// The PointerClickHandler relies on the UI.GraphicRaycaster component attached to the Canvas.
    /// </remarks>
    public class ChannelSelector :MonoBehaviour, IPointerClickHandler
    {
        public string Channel;

        public void SetChannel(string channel)
        {
            this.Channel = channel;
            // The label is the first Text on this object or its children. The call throws if there
            // is none.
            this.GetComponentInChildren<Text>().text = this.Channel;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The ChatGui is looked up on every click, and the first one found gets the channel.
            FindObjectOfType<ChatGui>().ShowChannel(this.Channel);
        }
    }
}
