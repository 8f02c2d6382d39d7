namespace U3DTools.UISystem
{
    /// <summary>
    /// A three-way cover relation with the values -1, 0 and 1: below, reject and above.
    /// </summary>
    enum UICoverType
    {
        BELOW = -1,
        REJECT = 0,
        ABOVE = 1,
    };
}
