/*
 * Copies inspector build and store settings into static fields that other scripts read, picks the
 * shop link, and works out device class and screen geometry. Awake does the work and Start calls
 * it again, so everything is computed twice; both read Screen and Camera.main, so a main camera
 * must exist. Tablet mode comes from physical screen size, from the Nook or forced flags, or from
 * a Config text resource. Portrait screens roll the camera 90 degrees and swap the reported width
 * and height, and very wide screens are clipped to 3:2.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
[UnityEngine.ExecuteInEditMode()]
public class Globals : UnityEngine.MonoBehaviour
{
    public static bool rotateCamera;
    public static int ScreenWidth;
    public static int ScreenHeight;
    public bool TabletBuild;
    public bool DemoBuild;
    public bool _LiteVersion;
    public bool UseResourceFileConfig;
    public bool Kongregate;
    public int _targetResolutionWidth = 1024;
    public int _targetResolutionHeight = 768;
    public static int targetResolutionWidth;
    public static int targetResolutionHeight;
    public static float VirtualResolutionChange;
    public bool _NookMarket;
    public bool _GooglePlay = true;
    public bool _AmazonStore;
    public bool _AmazonFire;
    public static bool NookMarket;
    public static bool AmazonStore;
    public static bool AmazonFire;
    public static bool iPhone5Hack;
    public string NookMarketURL = "http://www.barnesandnoble.com/w/spring-bonus-example-games/1109757970";
    public string GooglePlayURL = "market://search?q=pname:com.examplegames.springbonus";
    public string AmazonStoreURL = "http://www.amazon.com/gp/product/B007QEB7GO";
    public string AmazonFireURL = "http://www.amazon.com/gp/product/B007PTPCL6";
    public static string ShopURL;
    public static bool LiteVersion;
    public float _DPI = 160;
    public static bool prop = true;
    public static float ScreenSize;
    public static bool isDemo;
    public static bool isKongregate;
    public static bool isTablet = true;
    public static float aspect = 1.33333f;
    public static int TabletDPI;
    public static float FadeOutTime = 0.5f;
    public UnityEngine.GameObject PrefabObject;
    public bool ForceTabletonIpod;
    public bool _NookBuild;
    public static bool NookBuild;
    public bool _NookForceSmallLevelset;
    public static bool NookForceSmallLevelset;
    public static bool GooglePlay = true;
    public static float DPI = 240;
    public virtual void Start()
    {
        Awake();
    }
    public virtual void Awake()
    {
        NookMarket = _NookMarket;
        GooglePlay = _GooglePlay;
        AmazonStore = _AmazonStore;
        AmazonFire = _AmazonFire;
        LiteVersion = _LiteVersion;
        // The checks run in order, so the last true flag wins: AmazonFire over AmazonStore over
        // GooglePlay over NookMarket; with none set, ShopURL keeps its previous value.
        if (NookMarket)
        {
            ShopURL = NookMarketURL;
        }
        if (GooglePlay)
        {
            ShopURL = GooglePlayURL;
        }
        if (AmazonStore)
        {
            ShopURL = AmazonStoreURL;
        }
        if (AmazonFire)
        {
            ShopURL = AmazonFireURL;
        }
        if (UnityEngine.Application.isEditor)
        {
        }
        else
        {
            // Outside the editor the inspector TabletBuild value is discarded, so tablet mode must
            // come from the checks below.
            TabletBuild = false;
        }
        NookForceSmallLevelset = _NookForceSmallLevelset;
        UnityEngine.Application.targetFrameRate = 120;
        targetResolutionWidth = _targetResolutionWidth;
        targetResolutionHeight = _targetResolutionHeight;
        DPI = DisplayMetricsAndroid.DensityDPI;
        // A reported density of 0 falls back to the inspector _DPI value.
        if (DPI == 0)
        {
            DPI = _DPI;
        }
        float ScreenLargestSide = UnityEngine.Screen.height;
        if (UnityEngine.Screen.width > UnityEngine.Screen.height)
        {
            ScreenLargestSide = UnityEngine.Screen.width;
        }
        // Longest side in inches: 2048 px at 264 DPI gives about 7.76, which is above 5.5, so
        // tablet mode is set.
        ScreenSize = ScreenLargestSide / DPI;
        UnityEngine.Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Screen Size: ", ScreenSize), " ("), ScreenLargestSide), ","), DPI), ")"));
        if (!(ScreenSize <= 5.5f))
        {
            TabletBuild = true;
            TabletDPI = 1;
        }
        NookBuild = _NookBuild;
        if (NookBuild && !NookForceSmallLevelset)
        {
            TabletBuild = true;
        }
        if (ForceTabletonIpod)
        {
            TabletBuild = true;
        }
        isTablet = TabletBuild;
        isDemo = DemoBuild;
        isKongregate = Kongregate;
        // If the first line of the Config text resource is exactly HD, tablet mode is forced,
        // overriding the isTablet value set above.
        if (UseResourceFileConfig)
        {
            UnityEngine.TextAsset Asset = ((UnityEngine.TextAsset)UnityEngine.Resources.Load("Config"));
            string t = Asset.text;
            string[] ctx = t.Split("\n"[0]);
            if (ctx[0] == "HD")
            {
                TabletBuild = true;
                isTablet = TabletBuild;
                UnityEngine.Debug.Log("HD BUILD!!!!");
            }
            else
            {
                UnityEngine.Debug.Log("STANDARD BUILD!!!!");
            }
        }
        ScreenWidth = UnityEngine.Screen.width;
        ScreenHeight = UnityEngine.Screen.height;
        float ASP = ScreenHeight;
        float WID = ScreenWidth;
        // This aspect uses the unrotated screen size, and it is the value tested by the
        // wide-screen check below.
        aspect = (WID / ASP);
        UnityEngine.Camera.main.orthographicSize = 0.5f;
        if (UnityEngine.Screen.height > UnityEngine.Screen.width)
        {
            rotateCamera = true;
            // In portrait the size becomes 1 / camera aspect / 2: 640x1136 gives a camera aspect
            // of 0.563 and a size of about 0.89 instead of 0.5.
            UnityEngine.Camera.main.orthographicSize = 1 / UnityEngine.Camera.main.aspect / 2;
        }
        if (rotateCamera)
        {
            UnityEngine.Camera.main.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 90);
            // With the camera rolled, the logical width is the physical height, so later code sees
            // landscape numbers.
            ScreenWidth = UnityEngine.Screen.height;
            ScreenHeight = UnityEngine.Screen.width;
        }
        else
        {
            ScreenWidth = UnityEngine.Screen.width;
            ScreenHeight = UnityEngine.Screen.height;
        }
        // Only a raw aspect wider than 1.6 takes this branch: width is cut to 1.5 times height, so
        // 1136x640 gives ScreenWidth 960, and iPhone5Hack is set.
        if (!(aspect <= 1.6f))
        {
            ScreenWidth = ((int)(ScreenHeight * 1.5f));
            iPhone5Hack = true;
        }
        // Ratio of logical height to target height: 640 / 768 gives 0.833.
        VirtualResolutionChange = (float)ScreenHeight / targetResolutionHeight;
        ASP = ScreenHeight;
        WID = ScreenWidth;
        // The final aspect uses the swapped and clipped sizes, so in the 1136x640 example it
        // becomes exactly 1.5.
        aspect = WID / ASP;
        UnityEngine.Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, WID), ","), ASP), ","), aspect));
    }
    public virtual void Main()
    {
    }
}
