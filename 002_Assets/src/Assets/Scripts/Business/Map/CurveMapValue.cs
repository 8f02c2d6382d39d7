namespace ARunGame
{
  /// <summary>
  /// Start frame is unsigned, so it is never negative.
  /// </summary>
  public class CurveMapValue
  {
      /// <summary>
      /// 开始Frame
      /// </summary>
      public uint start { set; get; }

      /// <summary>
      /// value
      /// </summary>
      public float x { set; get; }
      /// <summary>
      /// Second value component, paired with x.
      /// </summary>
      public float y { set; get; }
  }
}
