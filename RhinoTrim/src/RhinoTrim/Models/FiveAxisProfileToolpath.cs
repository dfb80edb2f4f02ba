/*
 * Five-axis profile toolpath: on top of the shared profile data it keeps a curve sample ratio, an
 * offset-region angle tolerance and two flags, and carries them through each way a toolpath is
 * made. The default constructor sets their starting values, and the copy constructor used by
 * Duplicate copies them. GetObjectData writes them under four keys that the serialization
 * constructor reads back. Curves travel through the base class's staged array and are restored as
 * five-axis curves by the deserialization callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Rhino;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
    /*================================================*/

    [Serializable]
    internal class FiveAxisProfileToolpath : ProfileToolpath
    {
        /*--------------------------------------------*/
        /*-----------------Fields---------------------*/
        /*--------------------------------------------*/

        private double mCurveSampleRatio, mOffsetRegionAngleTolerance;
        /// <summary>
        /// These fields back the four properties below; each property is a plain get and set with
        /// no range check.
        /// </summary>
        private bool mIgnoreToolpathErrors, mTryOldSolver;

        /*--------------------------------------------*/
        /*-----------------Properties-----------------*/
        /*--------------------------------------------*/

        internal double CurveSampleRatio
        {
            get { return this.mCurveSampleRatio; }

            set { this.mCurveSampleRatio = value; }
        }

        internal double OffsetRegionAngleTolerance
        {
            get { return this.mOffsetRegionAngleTolerance; }

            set { this.mOffsetRegionAngleTolerance = value; }
        }

        internal bool IgnoreToolpathErrors
        {
            get { return this.mIgnoreToolpathErrors; }

            set { this.mIgnoreToolpathErrors = value; }
        }

        /// <summary>
        /// Reads and writes mTryOldSolver; the property and field names differ, and the value is
        /// serialized under the key UseV2Solver.
        /// </summary>
        internal bool UseV2Solver
        {
            get { return this.mTryOldSolver; }

            set { this.mTryOldSolver = value; }
        }

        /*--------------------------------------------*/
        /*----------------- Construct ----------------*/
        /*--------------------------------------------*/

        /*------------------ Constructor -------------*/

        internal FiveAxisProfileToolpath() : base()
        {
            this.Type = ToolpathType.FiveAxisProfile;
            // Starting values for a new toolpath only; the copy and serialization constructors set
            // these again from their own sources.
            this.CurveSampleRatio = 50.0;
            this.OffsetRegionAngleTolerance = 15.0;
            this.IgnoreToolpathErrors = false;
            this.UseV2Solver = false;
        }

        /*--------- Copy Protected Constructor -------*/

        internal FiveAxisProfileToolpath( FiveAxisProfileToolpath source, bool deep, bool duplicator ) : base( source, deep, duplicator )
        {
            this.Type = ToolpathType.FiveAxisProfile;

            // Runs after the base constructor has already copied the shared profile parameters and
            // cloned the curves.
            this.CurveSampleRatio = source.CurveSampleRatio;
            this.OffsetRegionAngleTolerance = source.OffsetRegionAngleTolerance;
            this.IgnoreToolpathErrors = source.IgnoreToolpathErrors;
            this.UseV2Solver = source.UseV2Solver;
        }

        /*----------- Serialization Constructor ------*/

        internal FiveAxisProfileToolpath( SerializationInfo info, StreamingContext context ) : base( info, context )
        {
            // These keys must match the ones written in GetObjectData.
            this.CurveSampleRatio = DocumentResourceFiles.GetValueOrDefault<double>( info, "CurveSampleRatio" );
            this.OffsetRegionAngleTolerance = DocumentResourceFiles.GetValueOrDefault<double>( info, "OffsetRegionAngleTolerance" );
            this.IgnoreToolpathErrors = DocumentResourceFiles.GetValueOrDefault<bool>( info, "IgnoreToolpathErrors" );
            this.UseV2Solver = DocumentResourceFiles.GetValueOrDefault<bool>( info, "UseV2Solver" );
        }

        [OnDeserialized]
        void OnDeserialized( StreamingContext context )
        {
            // Rebuilds Curves from the array staged by the base serialization constructor; any
            // entry that is not a FiveAxisProfileCurve is added as null by the as cast, and the
            // staged array is then dropped.
            this.Curves = new List<ProfileCurve>();

            if( this.serializedCurves != null )
            {
                foreach( var serializedProfileCurve in this.serializedCurves )
                    this.Curves.Add( serializedProfileCurve as FiveAxisProfileCurve );

                this.serializedCurves = null;
            }
        }

        /*--------------------------------------------*/
        /*-----------------Methods-------------------*/
        /*--------------------------------------------*/

        internal override Toolpath Duplicate( bool deep, bool duplicator )
        {
            return new FiveAxisProfileToolpath( this, deep, duplicator );
        }

        /*--------------------------------------------*/
        /*--------------- Serialization --------------*/
        /*--------------------------------------------*/

        /*--------------- GetData --------------------*/

        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );

            // The serialization constructor reads these same four keys, so a key renamed here must
            // be renamed there too.
            info.AddValue( "CurveSampleRatio", this.CurveSampleRatio );
            info.AddValue( "OffsetRegionAngleTolerance", this.OffsetRegionAngleTolerance );
            info.AddValue( "IgnoreToolpathErrors", this.IgnoreToolpathErrors );
            info.AddValue( "UseV2Solver", this.UseV2Solver );
        }
    }
}
