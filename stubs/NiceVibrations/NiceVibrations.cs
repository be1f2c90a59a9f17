// Stand-in for More Mountains' Nice Vibrations (MoreMountains.NiceVibrations): the scripts only import the
// namespace; the phone's haptics manager is here with nothing in it.
namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager { }
}
