// Stand-in for the vendor's controller SDK (CamTech.CommonLib), which can't be had: the shared
// types that SBCLDevIO names, called members only.
namespace CamTech.CommonLib.General
{
    public struct Point3D
    {
        public float X;
        public float Y;
        public float Z;
    }
}

namespace CamTech.CommonLib.Protocol
{
    public enum ActuatorUnits
    {
        Bits20,
        Bits24,
    }

    /// <summary>
    /// Application event codes, carried in the upper half of a message event's high payload.
    /// </summary>
    public enum AppEvents : uint
    {
        AppEvFixedDataDone = 15,
    }

    /// <summary>
    /// Server event codes; the stand-in raises none.
    /// </summary>
    public enum ServerEvents : uint
    {
    }
}
