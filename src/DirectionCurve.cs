/*
 * Describes a timed list of target angles for a direction and turns it into a per-frame angle.
 * getAngular picks the last entry whose time has passed and shifts that target by whole turns so
 * the rotation goes the nearer way round. It then steps the current angle toward the target with
 * Lerp or MoveTowards. DirectionCurve is the editable asset and writes itself to a stream;
 * FlatDirectionCurve rebuilds the same data from that stream, and both are read through
 * IDirectionCurve.
 */
using UnityEngine;
using System;
using WimpNet;

public class DirectionCurve : ScriptableObject, IDirectionCurve
{
    public WaveCurve curve;

    [System.Serializable]
    public class TimeLineDirection
    {
        public float time;
        [FloatAngular(Mathf.PI / 2, 12)]
        public float angular;
        public float angularSpeed;

        public TimeLineDirection(){}
        /// <summary>
        /// Reads the three floats in the same order Write emits them.
        /// </summary>
        public TimeLineDirection(NetStream stream){
            time = stream.ReadFloat();
            angular = stream.ReadFloat();
            angularSpeed = stream.ReadFloat();
        }
        public void Write(NetStream stream){
            stream.WriteFloat(time);
            stream.WriteFloat(angular);
            stream.WriteFloat(angularSpeed);
        }
    }

    public enum RotationType
    {
        Lerp,
        MoveTowards
    }
    public RotationType rotationType;
    public DirectionCurve.TimeLineDirection[] directions;
    public float rotationSpeed;

    RotationType IDirectionCurve.rotationType { get { return this.rotationType; } }

    DirectionCurve.TimeLineDirection[] IDirectionCurve.directions { get { return this.directions; } }

    float IDirectionCurve.rotationSpeed { get { return this.rotationSpeed; } }


    /// <summary>
    /// Layout is rotationSpeed, then rotationType as an int, then the entries; FlatDirectionCurve's
    /// constructor reads them back in that order.
    /// </summary>
    public void Write(NetStream stream){
        stream.WriteFloat(rotationSpeed);
        stream.WriteInt((int)rotationType);
        stream.WriteTab<DirectionCurve.TimeLineDirection>(
            delegate(NetStream s, DirectionCurve.TimeLineDirection x) { x.Write(s);},
            this.directions
        );
    }

    public static float getAngular(
            IDirectionCurve curve, 
            float curAngular, 
            float time, float dt, 
            float baseSpeed,
            bool isFirstPhase)
    {
        float angular = 0;
        int index = 0;
        // Entries are expected in ascending time, and the scan stops at the first one not yet
        // reached, with the clock scaled by baseSpeed. directions needs at least one entry, since
        // index 0 is read below even when nothing matched.
        for (int i = 0; i < curve.directions.Length; ++i)
        {
            //on parcourt les actions en prenant la dernière dont le temps n'est pas écoulé
            if (curve.directions[i].time < time * baseSpeed)
            {
                angular = curve.directions[i].angular;
                index = i;
            }
            else
            {
                break;
            }
        }
        // index is 0 both when no entry has passed and when only the first has; in the first phase
        // either case returns the first angle as is, with no smoothing.
        if (index == 0 && isFirstPhase)
        {
            return curve.directions[0].angular;
        }

        // Moves the target into the same whole turn as the current angle; the cast truncates
        // toward zero, so curAngular 7 gives k = 1 and adds 2π.
        int k = (int)(curAngular / (2 * Mathf.PI));
        angular += k * 2 * Mathf.PI;

        float antiClockOffset = Mathf.PI/2;
        float clockOffset = -Mathf.PI*3/2;

        // Folds the current angle into the window from -3π/2 to π/2 so both angles are compared on
        // the same range.
        float curAngular_mod = (curAngular % (2 * Mathf.PI))
            + (curAngular % (2 * Mathf.PI) > antiClockOffset ? -2 * Mathf.PI
                : curAngular % (2 * Mathf.PI) < clockOffset ? +2 * Mathf.PI
                : 0);
        float angular_mod = angular % (2 * Mathf.PI);
        // If the target lies more than π away across the wrap, it is pushed a turn forward (or
        // back, in the second branch) so the step goes the short way.
        if (curAngular_mod <= antiClockOffset && curAngular_mod >= -Mathf.PI / 2
            && angular_mod >= clockOffset
            && angular_mod <= curAngular_mod - Mathf.PI)
        {
            angular += 2 * Mathf.PI;
        }
        else if (curAngular_mod >= clockOffset && curAngular_mod <= -Mathf.PI / 2
            && angular_mod <= antiClockOffset
            && angular_mod >= curAngular_mod + Mathf.PI)
        {
            angular -= 2 * Mathf.PI;
        }

        switch (curve.rotationType)
        {
            case RotationType.Lerp:
            default:
                // The interpolation factor is dt × baseSpeed / angularSpeed of the active entry,
                // so a larger angularSpeed turns more slowly. Mathf.Lerp clamps this factor to 1,
                // while MoveTowards uses it as a maximum step in radians.
                return Mathf.Lerp(curAngular_mod, angular, dt /
                    (curve.directions[index].angularSpeed / baseSpeed));
            case RotationType.MoveTowards:
                return Mathf.MoveTowards(curAngular_mod, angular, dt /
                    (curve.directions[index].angularSpeed / baseSpeed));
        }
    }

}
/// <summary>
/// Plain, non-asset copy of a DirectionCurve, rebuilt from its stream layout.
/// </summary>
public class FlatDirectionCurve : IDirectionCurve{
    public FlatDirectionCurve(WimpNet.NetStream stream){
        rotationSpeed = stream.ReadFloat();
        rotationType = (DirectionCurve.RotationType)stream.ReadInt();
        directions = stream.ReadTab<DirectionCurve.TimeLineDirection>(ReadDirection);
    }

    private DirectionCurve.TimeLineDirection ReadDirection(WimpNet.NetStream stream){
        return new DirectionCurve.TimeLineDirection(stream);
    }

    public DirectionCurve.TimeLineDirection[] directions {get;set;}
    public float rotationSpeed {get;set; }
    public DirectionCurve.RotationType rotationType{get;set; }
}
