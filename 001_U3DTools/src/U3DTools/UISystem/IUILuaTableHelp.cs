namespace U3DTools.UISystem
{
    /// <summary>
    /// Lets UI code invoke a function by passing its name as a string.
    /// </summary>
    public interface IUILuaTableHelp
    {
        void CallFunction(string func);
    }
}
