/*
 * Shared base for the profile toolpaths: it holds a list of profile curves together with
 * lead-in/out, curve, cut and tab parameters, and turns them into moves through ToolpathBuilder2.
 * CreateCurve wraps an input curve in the curve class that matches the toolpath Type and applies
 * the side settings. The three Cut overloads replace Curves with translated, rotated or mirrored
 * copies and then call Generate to rebuild the moves. For serialization the curves are written as
 * a plain object array; the serialization constructor stages it in serializedCurves, and each
 * subclass's deserialization callback converts it back into Curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Rhino;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
    /*================================================*/

    [Serializable]
    abstract internal class ProfileToolpath : Toolpath
    {
        /// <summary>
        /// Working curve list; each Cut overload clears and refills it and then regenerates.
        /// </summary>
        internal List<ProfileCurve> Curves;
        /// <summary>
        /// Holds the curve array between the serialization constructor and the subclass
        /// deserialization callback, which copies it into Curves and sets it back to null.
        /// </summary>
        protected object[] serializedCurves;

        internal LeadInOut LeadInOut;
        internal ProfileCurveParameters CurveParameters;
        internal ProfileCutParameters CutParameters;
        internal TabParameters TabParameters;

        /*--------------------------------------------*/
        /*----------------- Construct ----------------*/
        /*--------------------------------------------*/

        /*------------- Default Constructor ----------*/

        internal ProfileToolpath() : base()
        {
            this.Curves = new List<ProfileCurve>();
            // New toolpaths default to round corners for curve offsets.
            this.CurveParameters.CornerStyle = CurveOffsetCornerStyle.Round;
        }

        /*--------- Copy Protected Constructor -------*/

        internal ProfileToolpath( ProfileToolpath source, bool deep, bool duplicator ) : base( source, deep, duplicator )
        {
            this.LeadInOut = source.LeadInOut;
            this.CurveParameters = source.CurveParameters;
            this.CutParameters = source.CutParameters;
            this.TabParameters = source.TabParameters;
            // Every source curve goes through Clone, whether or not deep is set, and the copy gets
            // a list of its own.
            this.Curves = new List<ProfileCurve>( source.Curves.Select( x => x.Clone() ) );
        }

        /*----------- Serialization Constructor ------*/

        internal ProfileToolpath( SerializationInfo info, StreamingContext context ) : base( info, context )
        {
            this.LeadInOut = DocumentResourceFiles.GetValueOrDefault<LeadInOut>( info, "LeadInOut" );
            this.CurveParameters = DocumentResourceFiles.GetValueOrDefault<ProfileCurveParameters>( info, "CurveParameters" );
            this.CutParameters = DocumentResourceFiles.GetValueOrDefault<ProfileCutParameters>( info, "CutParameters" );
            this.TabParameters = DocumentResourceFiles.GetValueOrDefault<TabParameters>( info, "TabParameters" );
            // Only stages the curves; each subclass builds Curves from this array in its
            // OnDeserialized callback, casting to its own curve type.
            this.serializedCurves = DocumentResourceFiles.GetValueOrDefault<object[]>( info, "SerializedCurves" );
        }

        /*--------------------------------------------*/
        /*------------- Abstract Methods -------------*/
        /*--------------------------------------------*/

        internal override InputException[] Generate( CancellationToken cancellationToken )
        {
            InputException[] errors;
            // Moves and errors come back together; a null result calls Clear instead of storing
            // moves, and the errors are returned in both cases.
            var moves = ToolpathBuilder2.BuildToolpath( this, out errors );

            if( moves != null )
            {
                Moves = moves;
                HasPreview = true;
            }
            else
                Clear();

            return errors;
        }

        /*--------------------------------------------*/
        /*------------------ Methods -----------------*/
        /*--------------------------------------------*/

        internal ProfileCurve CreateCurve( Curve curve, RFrame frame )
        {
            ProfileCurve profileCurve = null;

            // Picks the curve class from Type; a type outside these four cases returns null. In
            // each case the open-curve side is set first, and for a closed curve the closed side
            // is then applied with UpdateDirection, so the closed setting is applied last.
            switch( this.Type )
            {
                case ToolpathType.TwoAxisProfile:

                    profileCurve = new TwoAxisProfileCurve( curve );

                    if( this.CurveParameters.SpecifyCurveSide )
                        profileCurve.SetDirectionTo( this.CurveParameters.Side );

                    if( profileCurve.IsClosed && this.CurveParameters.SpecifyClosedCurveSide )
                        profileCurve.UpdateDirection( this.CurveParameters.ClosedSide, Vector3d.ZAxis );

                    break;

                case ToolpathType.ThreeAxisProfile:

                    profileCurve = new ThreeAxisProfileCurve( curve );

                    if( this.CurveParameters.SpecifyCurveSide )
                        profileCurve.SetDirectionTo( this.CurveParameters.Side );

                    if( profileCurve.IsClosed && this.CurveParameters.SpecifyClosedCurveSide )
                        profileCurve.UpdateDirection( this.CurveParameters.ClosedSide, frame == null ? Vector3d.ZAxis : frame.ZDirection );

                    break;

                case ToolpathType.DiscProfile:

                    profileCurve = new DiscProfileCurve( curve );

                    if( this.CurveParameters.SpecifyCurveSide )
                        profileCurve.SetDirectionTo( this.CurveParameters.Side );

                    if( profileCurve.IsClosed && this.CurveParameters.SpecifyClosedCurveSide )
                        profileCurve.UpdateDirection( this.CurveParameters.ClosedSide, frame == null ? Vector3d.ZAxis : frame.ZDirection );

                    break;

                case ToolpathType.FiveAxisProfile:

                    profileCurve = new FiveAxisProfileCurve( curve );

                    if( this.CurveParameters.SpecifyCurveSide )
                        profileCurve.SetDirectionTo( this.CurveParameters.Side );

                    if( profileCurve.IsClosed )
                    {
                        if( this.CurveParameters.SpecifyClosedCurveSide )
                            profileCurve.UpdateDirection( this.CurveParameters.ClosedSide, frame == null ? Vector3d.ZAxis : frame.ZDirection );
                    }

                    break;
            }

            return profileCurve;
        }

        /*--------------------------------------------*/
        /*------------------ Clearing ----------------*/
        /*--------------------------------------------*/

        internal override void ClearInputData()
        {
            // Removes only the curves; the parameter fields keep their values.
            this.Curves.Clear();
        }

        /*--------------------------------------------*/
        /*--------------- Serialization --------------*/
        /*--------------------------------------------*/

        /*--------------- GetData --------------------*/

        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );

            info.AddValue( "LeadInOut", this.LeadInOut );
            info.AddValue( "CurveParameters", this.CurveParameters );
            info.AddValue( "CutParameters", this.CutParameters );
            info.AddValue( "TabParameters", this.TabParameters );

            object[] serializedProfileCurves = null;

            // Copies Curves into a plain object array; a null list writes null, which the
            // deserialization callbacks skip.
            if( this.Curves != null )
            {
                serializedProfileCurves = new object[this.Curves.Count];

                for( int i = 0; i < this.Curves.Count; i++ )
                    serializedProfileCurves[i] = this.Curves[i];
            }

            info.AddValue( "SerializedCurves", serializedProfileCurves );
        }

        /*--------------------------------------------*/
        /*--------------- Transforming ---------------*/
        /*--------------------------------------------*/

        internal override void Cut( CancellationToken cancellationToken, RFrame frame, int count, int direction, double xOffset, double yOffset, bool keepSource )
        {
            // Rectangular array: the current curves are cloned, then Curves is rebuilt as count
            // columns spaced xOffset along the frame X axis, repeated in direction rows spaced
            // yOffset along the frame Y axis. Example: 2 curves with count 3 and direction 2 give
            // 12 curves, where column j is shifted by j*xOffset and row i by i*yOffset.
            var newCurves = new ProfileCurve[this.Curves.Count];

            for( int i = 0; i < this.Curves.Count; ++i )
                newCurves[i] = this.Curves[i].Clone();

            this.Curves.Clear();

            var transformedProfileCurves = new ProfileCurve[newCurves.Length * count];

            int k = 0;

            for( var j = 0; j < count; j++ )
                foreach( var profileCurve in newCurves )
                    transformedProfileCurves[k++] = profileCurve.Translate2( j * xOffset * frame.XDirection );

            for( int i = 0; i < direction; i++ )
            {
                // Each pass adds the current row, then moves every copy one more yOffset, so row i
                // sits at i*yOffset.
                for( int j = 0; j < transformedProfileCurves.Length; j++ )
                {
                    this.Curves.Add( transformedProfileCurves[j].Clone() );
                    transformedProfileCurves[j] = transformedProfileCurves[j].Translate2( yOffset * frame.YDirection );
                }
            }

            // The first newCurves.Length entries are column 0 of row 0, the copies at the source
            // position, so removing them drops the source.
            if( !keepSource )
                this.Curves.RemoveRange( 0, newCurves.Length );

            Generate( cancellationToken );
        }

        /// <summary>
        /// Polar array about the frame Z axis through the frame origin; angle is given in degrees.
        /// </summary>
        internal override void Cut( CancellationToken cancellationToken, RFrame frame, int count, double angle, bool keepSource )
        {
            var newCurves = new ProfileCurve[this.Curves.Count];

            for( int i = 0; i < this.Curves.Count; i++ )
                newCurves[i] = this.Curves[i].Clone();

            this.Curves.Clear();

            if( keepSource )
            {
                foreach( var profileCurve in newCurves )
                    this.Curves.Add( profileCurve.Clone() );
            }

            var transform = Transform.Rotation( Math.PI / 180.0 * angle, frame.ZDirection, frame.Origin );

            // Rotations accumulate: each pass turns the working copies by one more angle. With
            // count 4 and angle 90 this adds copies at 90, 180 and 270 degrees, plus the source if
            // keepSource is set.
            for( int i = 1; i < count; i++ )
            {
                for( int j = 0; j < newCurves.Length; j++ )
                {
                    newCurves[j] = newCurves[j].Transform2( transform );
                }

                foreach( var profileCurve in newCurves )
                    this.Curves.Add( profileCurve.Clone() );
            }

            Generate( cancellationToken );
        }

        internal override void Cut( CancellationToken cancellationToken, Plane plane, bool keepSource, bool reverse, bool transform )
        {
            // Uses the frame found by EndId, or one built from StartPoint and Axis when none is
            // found.
            RFrame frame = RhinoTrimDocument.RFrames.FindFrame( this.EndId ) ?? new RFrame( this.StartPoint, this.Axis );

            var rframe = frame.Duplicate();

            // With transform set, the toolpath's own frame is mirrored too: its origin and Z
            // direction go into StartPoint and Axis and EndId is cleared, so later lookups fall
            // back to those values.
            if( transform )
            {
                rframe = rframe.Mirror( plane );

                this.StartPoint = rframe.Origin;
                this.Axis = rframe.ZDirection;
                this.EndId = System.Guid.Empty;
            }

            var newCurves = new ProfileCurve[this.Curves.Count];

            for( int i = 0; i < this.Curves.Count; ++i )
                newCurves[i] = this.Curves[i].Clone();

            this.Curves.Clear();

            if( keepSource )
            {
                foreach( var profileCurve in newCurves )
                    this.Curves.Add( profileCurve.Clone() );
            }

            var transformation = Transform.Mirror( plane );

            // Each curve is mirrored and its side settings are applied again; the closed side is
            // measured about rframe's Z direction, which is the mirrored frame only when transform
            // is set.
            for( int i = 0; i < newCurves.Length; i++ )
            {
                var curve = newCurves[i].Transform2( transformation );

                if( this.CurveParameters.SpecifyCurveSide )
                    curve.SetDirectionTo( this.CurveParameters.Side );

                if( curve.IsClosed && this.CurveParameters.SpecifyClosedCurveSide )
                    curve.UpdateDirection( this.CurveParameters.ClosedSide, rframe.ZDirection );

                newCurves[i] = curve;
            }

            foreach( var newProfileCurve in newCurves )
            {
                var curve = newProfileCurve.Clone();

                if( reverse )
                {
                    curve.Direction = !curve.Direction;

                    if( curve.IsClosed )
                    {
                        // This parses as (neither side specified) or (closed side specified),
                        // since && binds tighter than ||. A Side of 0 becomes 1 and any other
                        // value becomes 0.
                        if( !this.CurveParameters.SpecifyCurveSide && !this.CurveParameters.SpecifyClosedCurveSide
                            || this.CurveParameters.SpecifyClosedCurveSide )
                        {
                            curve.Side = ( CurveSide )( curve.Side == 0 ? 1 : 0 );
                        }
                    }
                    else if( !this.CurveParameters.SpecifyCurveSide )
                    {
                        curve.Side = ( CurveSide )( curve.Side == 0 ? 1 : 0 );
                    }

                    // Five-axis curves also re-sort their tool axes after the direction flip.
                    if( curve is FiveAxisProfileCurve fiveAxisProfileCurve )
                        fiveAxisProfileCurve.SortToolAxesByCurve();
                }

                this.Curves.Add( curve );
            }

            Generate( cancellationToken );
        }
    }
}
