/*
 * Copies the realtime connection settings into a new ChatAppSettings, so one settings asset can
 * also configure the chat client.
 */
using Photon.Pun.UtilityScripts;



namespace Photon.Chat.Demo
{
    public static class AppSettingsExtensions
    {
        public static ChatAppSettings  GetChatSettings(this Photon.Realtime.AppSettings appSettings)
        {
            // FixedRegion and Server become null when best region or the default name server is
            // chosen, and Port is cast to ushort, so values above 65535 wrap.
            return new ChatAppSettings()
            {                
                AppIdChat = appSettings.AppIdChat,
                AppVersion = appSettings.AppVersion,
                FixedRegion = appSettings.IsBestRegion ? null : appSettings.FixedRegion,
                NetworkLogging = appSettings.NetworkLogging,
                Protocol = appSettings.Protocol,
                EnableProtocolFallback = appSettings.EnableProtocolFallback,
                Server = appSettings.IsDefaultNameServer ? null : appSettings.Server,
                Port = (ushort)appSettings.Port,
                ProxyServer = appSettings.ProxyServer
            };
        }

    }
}
