// Stand-in for plug-in namespaces that the game's files import but never call: DOTween (DG.Tweening),
// EasyTouch (HedgehogTeam.EasyTouch), Unity Ads (UnityEngine.Advertisements) and Unity IAP (UnityEngine.Purchasing).
namespace DG.Tweening { }
namespace HedgehogTeam.EasyTouch { }
namespace UnityEngine.Advertisements { }
namespace UnityEngine.Purchasing { }
