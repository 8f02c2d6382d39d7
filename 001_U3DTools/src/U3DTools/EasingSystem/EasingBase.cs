/*
 * Easing curves that map elapsed time to a value moving from a start value to an end value over a
 * duration. EasingBase stores the three parameters and clamps time into [0, duration] with
 * CheckTime. Each curve divides time by the duration, so GetValue(0) gives the start and
 * GetValue(duration) gives the end. The duration must be non-zero.
 */
namespace U3DTools.EasingSystem
{
    public abstract class EasingBase
    {
        protected float m_fStartValue = 0.0f;
        protected float m_fEndValue = 0.0f;
        protected float m_fDuration = 0.0f;

        /// <summary>
        /// 时间内转换图线终点的变量，操作的时间在time参数范围内都是有效的
        /// </summary>
        /// <param name="time">已操作时间</param>
        /// <returns></returns>
        public abstract float GetValue(float time);
        public EasingBase(float start, float end, float duration)
        {
            m_fStartValue = start;
            m_fEndValue = end;
            m_fDuration = duration;
        }
        /// <summary>
        /// Example with duration 2: -1 becomes 0, 3 becomes 2, and 1.5 is left unchanged.
        /// </summary>
        protected float CheckTime(float time)
        {
            if (time < 0.0f)
                return 0.0f;
            if (time > m_fDuration)
                return m_fDuration;
            return time;
        }
    }
}
/*
    |
    | =============
    |/
    | 
*/
namespace U3DTools.EasingSystem
{
    /// <summary>
    /// 线性，匀速运动函数
    /// </summary>
    public class Linear : EasingBase
    {
        /// <summary>
        /// 线性，匀速运动函数
        /// </summary>
        public Linear(float start, float end, float duration) : base(start, end, duration) { }

        public override float GetValue(float time)
        {
            time = CheckTime(time);
            // For example, start 10, end 20, duration 2 and time 1 give 15.
            return ((m_fEndValue - m_fStartValue) * time / m_fDuration) + m_fStartValue;
        }
    }
}
/*
    |
    |        --
    |      -
    |    -
    |  -
    |--
*/
namespace U3DTools.EasingSystem
{
    /// <summary>
    /// 曲线，先慢后快随后突然停止
    /// </summary>
    class QuadraticEasingIn : EasingBase
    {
        /// <summary>
        /// 曲线，先慢后快随后突然停止
        /// </summary>
        public QuadraticEasingIn(float start, float end, float duration) : base(start, end, duration) { }
        public override float GetValue(float time)
        {
            time = CheckTime(time);
            // With normalized t in [0, 1] the value is start + change·t²; from 0 to 100 at t 0.5
            // this gives 25.
            time /= m_fDuration;
            return (m_fEndValue - m_fStartValue) * time * time + m_fStartValue;
        }
    }
}
/*
    |       -
    |      -
    |     -
    |    -
    |  -
    |-
*/
namespace U3DTools.EasingSystem
{
    /// <summary>
    /// 曲线，先慢后快再先慢
    /// </summary>
    class QuadraticEasingInOut : EasingBase
    {
        public QuadraticEasingInOut(float start, float end, float duration) : base(start, end, duration) { }
        public override float GetValue(float time)
        {
            time = CheckTime(time);

            // Dividing by half the duration maps time into [0, 2]. The first half is a scaled
            // ease-in and the second half a mirrored ease-out, and both meet at start plus half
            // the change.
            time /= m_fDuration * 0.5f;

            if (time < 1.0f) return (m_fEndValue - m_fStartValue) * 0.5f * time * time + m_fStartValue;

            time--;

            // Example with start 0, end 100, duration 2 and time 1.5: time becomes 0.5, and
            // -100·0.5·(0.5·(-1.5) - 1) gives 87.5.
            return -(m_fEndValue - m_fStartValue) * 0.5f * (time * (time - 2) - 1) + m_fStartValue;
        }
    }
}
/*
    |  -
    | -
    |-
    |
    |______
*/
namespace U3DTools.EasingSystem
{
    class QuadraticEasingOut : EasingBase
    {
        public QuadraticEasingOut(float start, float end, float duration) : base(start, end, duration) { }
        public override float GetValue(float time)
        {
            time = CheckTime(time);
            time /= m_fDuration;
            // Computes start + change·t·(2 - t), which is fast at first and slows into the end;
            // from 0 to 100 at t 0.5 this gives 75.
            return -(m_fEndValue - m_fStartValue) * time * (time - 2) + m_fStartValue;
        }
    }
}
/*
进出曲线(InOut)	突进突出变化值	 t/d<0.5 ? a=1/2*c*2 *t*t+b : a=-c/2*		[ (t/d)*(t/d-2)-1 ]+b
渐出曲线(Out)	渐进变化慢出值	 a=-c*(t/d)*(t/d-2)+b
渐入曲线(In)	渐进变化突入值	 a=1*c*(t/d)*(t/d)+b
线性算法(Linar)	匀速变化值		a=c*(t/d)+b
*/
