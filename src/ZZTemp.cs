namespace UnityEngine.Purchasing { public class IStoreController{} public class IExtensionProvider{} public class PurchaseEventArgs{} public class PurchaseProcessingResult{} public class PurchaseFailureReason{} public class Product{} public class InitializationFailureReason{} public interface IStoreListener{} }
namespace UnityEngine.Purchasing.Security { public class CrossPlatformValidator{} }
namespace UnityEngine.Purchasing.Extension { public class X{} }
namespace GooglePlayGames { public class PlayGamesLocalUser{} public class PlayGamesPlatform{} }
namespace GooglePlayGames.BasicApi { public class X{} }
namespace UnityEngine.Networking { public class UnityWebRequest{} }
namespace UnityEngine.Advertisements { public class ShowResult{} public class Advertisement{} public class ShowOptions{} }
namespace Firebase { public class X{} }
namespace Firebase.RemoteConfig { public class ConfigSettings{} public class ConfigValue{} public class FirebaseRemoteConfig{} }
namespace Firebase.Auth { public class Credential{} public class FirebaseAuth{} public class FirebaseUser{} }
namespace Firebase.Storage { public class StorageMetadata{} public class StorageReference{} public class FirebaseStorage{} }
namespace UnityEngine.SocialPlatforms { public class X{} }
namespace com.adjust.sdk { public class AdjustEvent{} public class Adjust{} }
namespace NaughtyAttributes { public class MinMaxSliderAttribute : System.Attribute { public MinMaxSliderAttribute(float a, float b){} } public class ButtonAttribute : System.Attribute { public ButtonAttribute(string s = null){} } }
namespace MoreMountains.NiceVibrations { public class X{} }
namespace UnityEngine.Video { public class VideoPlayer : UnityEngine.Behaviour{} public class VideoClip : UnityEngine.Object{} }
namespace Assets.SimpleAndroidNotifications { public class X{} }
public class MNPopup {}
namespace UnityEngine { public static class Social {} }
