// Stand-in for the DisplayMetricsAndroid plug-in (the Android device's screen density): 0 here, where
// there is no Android device, so Globals falls back to its _DPI setting.
public static class DisplayMetricsAndroid
{
    public static int DensityDPI;
}
