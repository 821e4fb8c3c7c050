// Stands in for ACTk's CodeStage.AntiCheat.ObscuredTypes: plain value holders, nothing is obscured.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// No ToString here, so it prints its type name, unlike ACTk, which prints the value;
    /// ObscuredUInt and ObscuredBool likewise.
    /// </summary>
    public struct ObscuredInt
    {
        int value;

        public static implicit operator ObscuredInt(int v) => new ObscuredInt { value = v };
        public static implicit operator int(ObscuredInt o) => o.value;
    }

    public struct ObscuredUInt
    {
        uint value;

        public static implicit operator ObscuredUInt(uint v) => new ObscuredUInt { value = v };
        public static implicit operator uint(ObscuredUInt o) => o.value;
    }

    public struct ObscuredBool
    {
        bool value;

        public static implicit operator ObscuredBool(bool v) => new ObscuredBool { value = v };
        public static implicit operator bool(ObscuredBool o) => o.value;
    }

    public struct ObscuredDouble
    {
        double value;

        public static implicit operator ObscuredDouble(double v) => new ObscuredDouble { value = v };
        public static implicit operator double(ObscuredDouble o) => o.value;
        public override string ToString() => value.ToString();
    }

    public struct ObscuredULong
    {
        ulong value;

        public static implicit operator ObscuredULong(ulong v) => new ObscuredULong { value = v };
        public static implicit operator ulong(ObscuredULong o) => o.value;
        public override string ToString() => value.ToString();
    }
}
