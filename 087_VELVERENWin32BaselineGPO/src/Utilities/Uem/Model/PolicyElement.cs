namespace VELVEREN.Win32.BaselineGPO.Utilities.Uem.Model
{
    public class PolicyElement
    {
        public Element Element { get; set; }
    }
}
