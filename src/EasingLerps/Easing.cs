/*
 * Computes eased values that run from a start a to a start-plus-change a + b, and drives Unity
 * transforms with them frame by frame. EasingLerp picks a per-family selector by curve family.
 * That selector picks an in, out or in-out formula of time / lerpTotal. For most formulas, time 0
 * gives a and time lerpTotal gives a + b. The coroutines Position, Rotation and Scale advance a
 * clock by Time.deltaTime, clamp it to the duration, evaluate the curve per axis or as a 0 to 1
 * weight, write the transform and wait for the end of the frame. All members are static and share
 * no state.
 */
using System;
using System.Collections;
using UnityEngine;

namespace EasingLerps
{
  public class Easing
  {
    /// <summary>
    /// Chooses the curve family in EasingLerp; an integer cast to a value not listed here falls
    /// through to the Sine curve.
    /// </summary>
    public enum EaseFunc
    {
      Sine,
      Quad,
      Cubic,
      Quint,
      Expo,
      Circ,
      Back,
      Elastic,
      Bounce,
      None,     // no easing: a straight line from a to a + b
    }

    /// <summary>
    /// EaseIn puts the curve's shape at the start, EaseOut at the end, and EaseInOut uses an
    /// In-shaped first half and an Out-shaped second half that meet at a + b/2.
    /// </summary>
    public enum EaseType
    {
      EaseIn,
      EaseOut,
      EaseInOut,
      /// <summary>
      /// Because it shares the value of EaseInOut, every switch case on EaseInOut also handles it.
      /// </summary>
      InOut = EaseInOut, // the name some callers use
    }

    #region Easing Function List
    /// <summary>
    /// イージング
    /// </summary>
    /// <param name="type">イージング関数種別</param>
    /// <param name="inOutType">イージング動作種別</param>
    /// <param name="a">始点の数値</param>
    /// <param name="b">終点から始点を引いた数値</param>
    /// <param name="time">現在の時間</param>
    /// <param name="lerpTotal">トータルの時間</param>
    /// <returns>イージング計算結果</returns>
    public static float EasingLerp(EaseFunc type, EaseType inOutType, float time, float a, float b, float lerpTotal = 1f)
    {
      //カンスト座標の0除算よけ
      if (lerpTotal == 0) return a + b;

      // A zero lerpTotal has already returned the end value a + b above; otherwise a, b and
      // lerpTotal pass unchanged to the chosen family.
      switch (type)
      {
        case EaseFunc.Sine:
          return EaseSine(inOutType, time, a, b, lerpTotal);
        case EaseFunc.Quad:
          return EaseQuad(inOutType, time, a, b, lerpTotal);
        case EaseFunc.Cubic:
          return EaseCubic(inOutType, time, a, b, lerpTotal);
        case EaseFunc.Quint:
          return EaseQuint(inOutType, time, a, b, lerpTotal);
        case EaseFunc.Expo:
          return EaseExpo(inOutType, time, a, b, lerpTotal);
        case EaseFunc.Circ:
          return EaseCirc(inOutType, time, a, b, lerpTotal);
        case EaseFunc.Back:
          return EaseBack(inOutType, time, a, b, lerpTotal);
        case EaseFunc.Elastic:
          return EaseElastic(inOutType, time, a, b, lerpTotal);
        case EaseFunc.Bounce:
          return EaseBounce(inOutType, time, a, b, lerpTotal);
        case EaseFunc.None:
          // Linear: with a = 2, b = 10, time 1.5 and lerpTotal 3 this gives 10 * 0.5 + 2 = 7.
          return b * time / lerpTotal + a;
      }

      // Reached only for an EaseFunc value that no case names, and it falls back to the Sine
      // family.
      return EaseSine(inOutType, time, a, b, lerpTotal);
    }

    /// <summary>
    /// Each family selector maps EaseType to its formula and falls back to the EaseIn form for an
    /// unnamed EaseType value; the selectors below follow the same pattern.
    /// </summary>
    private static float EaseSine(EaseType inOutType, float time, float a, float b, float lerpTotal = 1f)
    {
      switch (inOutType)
      {
        case EaseType.EaseIn: return EaseInSine(time, a, b, lerpTotal);
        case EaseType.EaseOut: return EaseOutSine(time, a, b, lerpTotal);
        case EaseType.EaseInOut: return EaseInOutSine(time, a, b, lerpTotal);
      }
      return EaseInSine(time, a, b, lerpTotal);
    }

    private static float EaseInSine(float time, float a, float b, float lerpTotal = 1f)
    {
      // One minus cos of a quarter turn of progress: at time 0 cos is 1 and the result is a; at
      // time lerpTotal cos(π/2) is 0 and the result is a + b.
      return -b * (float)Math.Cos(time / lerpTotal * Math.PI / 2) + b + a;
    }

    private static float EaseOutSine(float time, float a, float b, float lerpTotal = 1f)
    {
      return b * (float)Math.Sin(time / lerpTotal * Math.PI / 2) + a;
    }

    private static float EaseInOutSine(float time, float a, float b, float lerpTotal = 1f)
    {
      // At the midpoint cos(π/2) is 0, so the result is -b/2 * (0 - 1) + a = a + b/2.
      return -b / 2 * ((float)Math.Cos(Math.PI * time / lerpTotal) - 1) + a;
    }

    private static float EaseQuad(EaseType inOutType, float time, float a, float b, float lerpTotal = 1f)
    {
      switch (inOutType)
      {
        case EaseType.EaseIn: return EaseInQuad(time, a, b, lerpTotal);
        case EaseType.EaseOut: return EaseOutQuad(time, a, b, lerpTotal);
        case EaseType.EaseInOut: return EaseInOutQuad(time, a, b, lerpTotal);
      }
      return EaseInQuad(time, a, b, lerpTotal);
    }

    private static float EaseInQuad(float time, float a, float b, float lerpTotal = 1f)
    {
      // time is rewritten in place to progress t = time / lerpTotal before squaring; time 0.5 of 1
      // gives 0.25b + a.
      return b * (time /= lerpTotal) * time + a;
    }

    private static float EaseOutQuad(float time, float a, float b, float lerpTotal = 1f)
    {
      // Equals b * t * (2 - t) + a, so at t 0.5 it is already 0.75b + a.
      return -b * (time /= lerpTotal) * (time - 2) + a;
    }

    private static float EaseInOutQuad(float time, float a, float b, float lerpTotal = 1f)
    {
      // time becomes progress in half-durations, 0 to 2. The first half is a halved In quad
      // reaching a + b/2 at 1. The second half is decremented to 0 to 1 and mirrored. With a 0, b
      // 10, lerpTotal 1 and time 0.75, time becomes 1.5 and then 0.5. Then 0.5 * (0.5 - 2) - 1 =
      // -1.75, and -5 * -1.75 = 8.75.
      if ((time /= lerpTotal / 2) < 1) return b / 2 * time * time + a;
      return -b / 2 * ((--time) * (time - 2) - 1) + a;
    }

    private static float EaseCubic(EaseType inOutType, float time, float a, float b, float lerpTotal = 1f)
    {
      switch (inOutType)
      {
        case EaseType.EaseIn: return EaseInCubic(time, a, b, lerpTotal);
        case EaseType.EaseOut: return EaseOutCubic(time, a, b, lerpTotal);
        case EaseType.EaseInOut: return EaseInOutCubic(time, a, b, lerpTotal);
      }
      return EaseInCubic(time, a, b, lerpTotal);
    }

    private static float EaseInCubic(float time, float a, float b, float lerpTotal = 1f)
    {
      return b * (time /= lerpTotal) * time * time + a;
    }

    private static float EaseOutCubic(float time, float a, float b, float lerpTotal = 1f)
    {
      // Shifts progress to t - 1 in -1..0, so (t - 1)^3 + 1 rises from 0 to 1; at t 0.5 it is
      // -0.125 + 1 = 0.875.
      return b * ((time = time / lerpTotal - 1) * time * time + 1) + a;
    }

    private static float EaseInOutCubic(float time, float a, float b, float lerpTotal = 1f)
    {
      if ((time /= lerpTotal / 2) < 1) return b / 2 * time * time * time + a;
      // Second half: time 1..2 becomes -1..0, and (time^3 + 2) / 2 rises from 0.5 to 1.
      return b / 2 * ((time -= 2) * time * time + 2) + a;
    }

    private static float EaseQuart(EaseType inOutType, float time, float a, float b, float lerpTotal = 1f)
    {
      switch (inOutType)
      {
        case EaseType.EaseIn: return EaseInQuart(time, a, b, lerpTotal);
        case EaseType.EaseOut: return EaseOutQuart(time, a, b, lerpTotal);
        case EaseType.EaseInOut: return EaseInOutQuart(time, a, b, lerpTotal);
      }
      return EaseInQuart(time, a, b, lerpTotal);
    }

    private static float EaseInQuart(float time, float a, float b, float lerpTotal = 1f)
    {
      return b * (time /= lerpTotal) * time * time * time + a;
    }

    private static float EaseOutQuart(float time, float a, float b, float lerpTotal = 1f)
    {
      return -b * ((time = time / lerpTotal - 1) * time * time * time - 1) + a;
    }

    private static float EaseInOutQuart(float time, float a, float b, float lerpTotal = 1f)
    {
      if ((time /= lerpTotal / 2) < 1) return b / 2 * time * time * time * time + a;
      return -b / 2 * ((time -= 2) * time * time * time - 2) + a;
    }

    private static float EaseQuint(EaseType inOutType, float time, float a, float b, float lerpTotal = 1f)
    {
      switch (inOutType)
      {
        case EaseType.EaseIn: return EaseInQuint(time, a, b, lerpTotal);
        case EaseType.EaseOut: return EaseOutQuint(time, a, b, lerpTotal);
        case EaseType.EaseInOut: return EaseInOutQuint(time, a, b, lerpTotal);
      }
      return EaseInQuint(time, a, b, lerpTotal);
    }

    private static float EaseInQuint(float time, float a, float b, float lerpTotal = 1f)
    {
      return b * (time /= lerpTotal) * time * time * time * time + a;
    }

    private static float EaseOutQuint(float time, float a, float b, float lerpTotal = 1f)
    {
      return b * ((time = time / lerpTotal - 1) * time * time * time * time + 1) + a;
    }

    private static float EaseInOutQuint(float time, float a, float b, float lerpTotal = 1f)
    {
      // Same half-duration split as the cubic form but with fifth powers; both halves meet at a +
      // b/2.
      if ((time /= lerpTotal / 2) < 1) return b / 2 * time * time * time * time * time + a;
      return b / 2 * ((time -= 2) * time * time * time * time + 2) + a;
    }

    private static float EaseExpo(EaseType inOutType, float time, float a, float b, float lerpTotal = 1f)
    {
      switch (inOutType)
      {
        case EaseType.EaseIn: return EaseInExpo(time, a, b, lerpTotal);
        case EaseType.EaseOut: return EaseOutExpo(time, a, b, lerpTotal);
        case EaseType.EaseInOut: return EaseInOutExpo(time, a, b, lerpTotal);
      }
      return EaseInExpo(time, a, b, lerpTotal);
    }

    private static float EaseInExpo(float time, float a, float b, float lerpTotal = 1f)
    {
      // The exponential never reaches zero, and at progress 0 it would still give 2^-10 ≈ 0.000977
      // of b. So an exact time of 0 returns a. At time lerpTotal the exponent is 0, giving exactly
      // a + b.
      return (time == 0) ? a : b * (float)Math.Pow(2, 10 * ((time / lerpTotal) - 1)) + a;
    }

    private static float EaseOutExpo(float time, float a, float b, float lerpTotal = 1f)
    {
      // Mirror of the In form: at the end the formula would stop 2^-10 of b short, so only a time
      // exactly equal to lerpTotal returns a + b.
      return (time == lerpTotal) ? (a + b) : b * (-(float)Math.Pow(2, -10 * time / lerpTotal) + 1) + a;
    }

    private static float EaseInOutExpo(float time, float a, float b, float lerpTotal = 1f)
    {
      if (time == 0) return a;
      if (time == lerpTotal) return a + b;
      // Past the endpoint checks, time is in half-durations; at time 1 the first half gives b/2 *
      // 2^0 + a = a + b/2.
      if ((time /= lerpTotal / 2) < 1) return b / 2 * (float)Math.Pow(2, 10 * (time - 1)) + a;
      // --time maps the second half to 0..1; at 0 this is b/2 * (-1 + 2) + a = a + b/2, meeting
      // the first half.
      return b / 2 * (-(float)Math.Pow(2, -10 * --time) + 2) + a;
    }

    private static float EaseCirc(EaseType inOutType, float time, float a, float b, float lerpTotal = 1f)
    {
      switch (inOutType)
      {
        case EaseType.EaseIn: return EaseInCirc(time, a, b, lerpTotal);
        case EaseType.EaseOut: return EaseOutCirc(time, a, b, lerpTotal);
        case EaseType.EaseInOut: return EaseInOutCirc(time, a, b, lerpTotal);
      }
      return EaseInCirc(time, a, b, lerpTotal);
    }

    private static float EaseInCirc(float time, float a, float b, float lerpTotal = 1f)
    {
      // One minus sqrt(1 - t^2); progress outside -1..1 makes the square-root argument negative
      // and Math.Sqrt returns NaN, so time has to stay within 0..lerpTotal.
      return -b * ((float)Math.Sqrt(1 - (time /= lerpTotal) * time) - 1) + a;
    }

    private static float EaseOutCirc(float time, float a, float b, float lerpTotal = 1f)
    {
      // sqrt(1 - (t - 1)^2); at t 0.5 this is sqrt(0.75) ≈ 0.866 of b.
      return b * (float)Math.Sqrt(1 - (time = time / lerpTotal - 1) * time) + a;
    }

    private static float EaseInOutCirc(float time, float a, float b, float lerpTotal = 1f)
    {
      if ((time /= lerpTotal / 2) < 1) return -b / 2 * ((float)Math.Sqrt(1 - time * time) - 1) + a;
      // time -= 2 maps the second half to -1..0, and the upper quarter-circle rises from b/2 to b
      // above a.
      return b / 2 * ((float)Math.Sqrt(1 - (time -= 2) * time) + 1) + a;
    }

    private static float EaseBack(EaseType inOutType, float time, float a, float b, float lerpTotal = 1f)
    {
      switch (inOutType)
      {
        // s = 1.70158 is the overshoot amount passed to each Back formula; a larger s pulls
        // further past the ends.
        case EaseType.EaseIn: return EaseInBack(time, a, b, lerpTotal, 1.70158f);
        case EaseType.EaseOut: return EaseOutBack(time, a, b, lerpTotal, 1.70158f);
        case EaseType.EaseInOut: return EaseInOutBack(time, a, b, lerpTotal, 1.70158f);
      }
      return EaseInBack(time, a, b, lerpTotal, 1.70158f);
    }

    private static float EaseInBack(float time, float a, float b, float lerpTotal = 1f, float s = 1.70158f)
    {
      // t^2 * ((s + 1)t - s) dips below zero before rising. At t 0.5 it is 0.25 * (1.35079 -
      // 1.70158) ≈ -0.0877. So the value falls about 8.8% of b below a before ending at a + b.
      return b * (time /= lerpTotal) * time * ((s + 1) * time - s) + a;
    }

    private static float EaseOutBack(float time, float a, float b, float lerpTotal = 1f, float s = 1.70158f)
    {
      // With t - 1 in -1..0, the curve rises past a + b and settles back on it at the end.
      return b * ((time = time / lerpTotal - 1) * time * ((s + 1) * time + s) + 1) + a;
    }

    private static float EaseInOutBack(float time, float a, float b, float lerpTotal = 1f, float s = 1.70158f)
    {
      // s is scaled by 1.525 inside the expression, to about 2.595; each call takes only one
      // branch, so the scaling happens once per call.
      if ((time /= lerpTotal / 2) < 1) return b / 2 * (time * time * (((s *= (1.525f)) + 1) * time - s)) + a;
      return b / 2 * ((time -= 2) * time * (((s *= (1.525f)) + 1) * time + s) + 2) + a;
    }

    private static float EaseElastic(EaseType inOutType, float time, float a, float b, float lerpTotal = 1f)
    {
      switch (inOutType)
      {
        case EaseType.EaseIn: return EaseInElastic(time, a, b, lerpTotal);
        case EaseType.EaseOut: return EaseOutElastic(time, a, b, lerpTotal);
        case EaseType.EaseInOut: return EaseInOutElastic(time, a, b, lerpTotal);
      }
      return EaseInElastic(time, a, b, lerpTotal);
    }

    private static float EaseInElastic(float time, float a, float b, float lerpTotal = 1f)
    {
      if (time == 0) return a;

      // Progress is rewritten in place here; an exact progress of 1 returns a + b, just as an
      // exact time of 0 returned a.
      if ((time /= lerpTotal) == 1) return a + b;

      // p is the oscillation period, 0.3 of the duration, and s a quarter-period phase offset; the
      // sine argument turns progress back into time via time * lerpTotal.
      float p = lerpTotal * .3f;
      float s = p / 4;
      // After time -= 1, progress runs -1..0, so 2^(10 * time) grows from 2^-10 to 1 and the swing
      // widens toward the end.
      return -(b * (float)Math.Pow(2, 10 * (time -= 1)) * (float)Math.Sin((time * lerpTotal - s) * (2 * Math.PI) / p)) + a;
    }

    private static float EaseOutElastic(float time, float a, float b, float lerpTotal = 1f)
    {
      if (time == 0) return a;

      if ((time /= lerpTotal) == 1) return a + b;

      float p = lerpTotal * .3f;
      float s = p / 4;

      // The amplitude 2^(-10t) shrinks from 1 toward 2^-10 while the sine swings around the end
      // value a + b.
      return (b * (float)Math.Pow(2, -10 * time) * (float)Math.Sin((time * lerpTotal - s) * (2 * Math.PI) / p) + b + a);
    }

    private static float EaseInOutElastic(float time, float a, float b, float lerpTotal = 1f)
    {
      if (time == 0) return a;

      // Progress is in half-durations, so only exactly 2, meaning time equal to lerpTotal, returns
      // a + b.
      if ((time /= lerpTotal / 2) == 2) return a + b;

      // The period is 1.5 times the one-sided period, 0.45 of the duration.
      float p = lerpTotal * (.3f * 1.5f);
      float s = p / 4;

      // First half: the swing widens toward the midpoint at half amplitude, around a.
      if (time < 1) return -.5f * (b * (float)Math.Pow(2, 10 * (time -= 1)) * (float)Math.Sin((time * lerpTotal - s) * (2 * Math.PI) / p)) + a;
      // Second half: the swing decays from the midpoint at half amplitude, around a + b.
      return b * (float)Math.Pow(2, -10 * (time -= 1)) * (float)Math.Sin((time * lerpTotal - s) * (2 * Math.PI) / p) * .5f + b + a;
    }

    private static float EaseBounce(EaseType inOutType, float time, float a, float b, float lerpTotal = 1f)
    {
      switch (inOutType)
      {
        case EaseType.EaseIn: return EaseInBounce(time, a, b, lerpTotal);
        case EaseType.EaseOut: return EaseOutBounce(time, a, b, lerpTotal);
        case EaseType.EaseInOut: return EaseInOutBounce(time, a, b, lerpTotal);
      }
      return EaseInBounce(time, a, b, lerpTotal);
    }

    private static float EaseInBounce(float time, float a, float b, float lerpTotal = 1f)
    {
      // Plays the Out bounce backward in time and flips it: at time 0 the Out bounce is at its end
      // b, so the result is b - b + a = a.
      return b - EaseOutBounce(lerpTotal - time, 0, b, lerpTotal) + a;
    }

    private static float EaseOutBounce(float time, float a, float b, float lerpTotal = 1f)
    {
      // The Out bounce is built from four parabolic arcs split at progress 1/2.75, 2/2.75 and
      // 2.5/2.75. The first arc is 7.5625t^2, which reaches 1 at 1/2.75 because 7.5625 = 2.75^2.
      // The later arcs bottom out at 0.75, 0.9375 and 0.984375 of b.
      if ((time /= lerpTotal) < (1 / 2.75f))
      {
        return b * (7.5625f * time * time) + a;
      }
      else if (time < (2 / 2.75f))
      {
        // Progress 0.5 lands here: 0.5 - 1.5/2.75 ≈ -0.0455, squared times 7.5625 ≈ 0.0156, plus
        // 0.75 gives about 0.766 of b.
        return b * (7.5625f * (time -= (1.5f / 2.75f)) * time + .75f) + a;
      }
      else if (time < (2.5 / 2.75))
      {
        return b * (7.5625f * (time -= (2.25f / 2.75f)) * time + .9375f) + a;
      }
      else
      {
        // At progress 1: 1 - 2.625/2.75 ≈ 0.0455, squared times 7.5625 = 0.015625, plus 0.984375
        // gives exactly b, so the end value is a + b.
        return b * (7.5625f * (time -= (2.625f / 2.75f)) * time + .984375f) + a;
      }
    }

    private static float EaseInOutBounce(float time, float a, float b, float lerpTotal = 1f)
    {
      // First half: doubling time runs the whole In bounce over half the duration, then halves its
      // height, reaching a + b/2 at the midpoint.
      if (time < lerpTotal / 2) return EaseInBounce(time * 2, 0, b, lerpTotal) * .5f + a;
      // Second half: shifts doubled time back to 0..lerpTotal, halves the Out bounce and lifts it
      // by b/2.
      return EaseOutBounce(time * 2 - lerpTotal, 0, b, lerpTotal) * .5f + b * .5f + a;
    }
    #endregion

    #region Lerps
    /// <summary>
    /// Moves from start to start + diff, where diff is the change rather than the target. The clamp
    /// makes the last pass land exactly on duration. For example, duration 0.5 with 0.2-second
    /// frames evaluates at 0.2, 0.4 and 0.5, then stops. A duration of zero or less never enters
    /// the loop and leaves the transform untouched.
    /// </summary>
    public static IEnumerator Position(Transform transform, EaseFunc func, EaseType type, Vector3 start, Vector3 diff, float duration, Space space)
    {
      float startX = start.x;
      float startY = start.y;
      float startZ = start.z;

      var time = 0.0f;
      while (time < duration)
      {
        time = Mathf.Clamp(time + Time.deltaTime, 0.0f, duration);

        var xx = EasingLerp(func, type, time, startX, diff.x, duration);
        var yy = EasingLerp(func, type, time, startY, diff.y, duration);
        var zz = EasingLerp(func, type, time, startZ, diff.z, duration);

        // Space.Self writes localPosition; Space.World writes the world position.
        if (Space.Self == space)
        {
          transform.localPosition = new Vector3(xx, yy, zz);
        }
        else
        {
          transform.position = new Vector3(xx, yy, zz);
        }

        yield return new WaitForEndOfFrame();
      }
    }

    /// <summary>
    /// The curve yields a 0 to 1 weight that blends start to end. Quaternion.Lerp clamps that
    /// weight to 0..1, so Back, Elastic and Bounce values beyond the ends stop at start or end
    /// instead of rotating past them.
    /// </summary>
    public static IEnumerator Rotation(Transform transform, EaseFunc func, EaseType type, Quaternion start, Quaternion end, float duration, Space space)
    {
      var time = 0.0f;
      while (time < duration)
      {
        time = Mathf.Clamp(time + Time.deltaTime, 0.0f, duration);

        var v = EasingLerp(func, type, time, 0f, 1f, duration);

        if (Space.Self == space)
        {
          transform.localRotation = Quaternion.Lerp(start, end, v);
        }
        else
        {
          transform.rotation = Quaternion.Lerp(start, end, v);
        }

        yield return new WaitForEndOfFrame();
      }
    }

    /// <summary>
    /// Same clock and per-axis easing as Position, but it always writes localScale, so it takes no
    /// Space argument.
    /// </summary>
    public static IEnumerator Scale(Transform transform, EaseFunc func, EaseType type, Vector3 start, Vector3 diff, float duration)
    {
      float startX = start.x;
      float startY = start.y;
      float startZ = start.z;

      var time = 0.0f;
      while (time < duration)
      {
        time = Mathf.Clamp(time + Time.deltaTime, 0.0f, duration);

        var xx = EasingLerp(func, type, time, startX, diff.x, duration);
        var yy = EasingLerp(func, type, time, startY, diff.y, duration);
        var zz = EasingLerp(func, type, time, startZ, diff.z, duration);

        transform.localScale = new Vector3(xx, yy, zz);

        yield return new WaitForEndOfFrame();
      }
    }
    #endregion
  }
}
