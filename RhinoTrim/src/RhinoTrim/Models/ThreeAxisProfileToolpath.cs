/*
 * Three-axis profile toolpath: it tags itself with the ThreeAxisProfile type and adds one
 * MultipleCutParameters value, CutParameters2, to the shared profile data. The copy constructor
 * used by Duplicate carries it over, and it is saved and read back under the key
 * MultipleCutParameters. The deserialization callback restores the staged curve array as
 * three-axis curves.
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
    internal class ThreeAxisProfileToolpath : ProfileToolpath
    {
        /// <summary>
        /// Serialized under the key MultipleCutParameters, not under its field name.
        /// </summary>
        internal MultipleCutParameters CutParameters2;

        /*--------------------------------------------*/
        /*----------------- Construct ----------------*/
        /*--------------------------------------------*/

        /*------------------ Constructor -------------*/

        internal ThreeAxisProfileToolpath() : base()
        {
            this.Type = ToolpathType.ThreeAxisProfile;
            // Starts with an empty EndId, so the mirror cut falls back to StartPoint and Axis
            // unless FindFrame returns a frame for that id.
            this.EndId = Guid.Empty;
        }

        /*--------- Copy Protected Constructor -------*/

        internal ThreeAxisProfileToolpath( ThreeAxisProfileToolpath source, bool deep, bool duplicator ) : base( source, deep, duplicator )
        {
            this.Type = ToolpathType.ThreeAxisProfile;
            this.CutParameters2 = source.CutParameters2;
        }

        /*----------- Serialization Constructor ------*/

        internal ThreeAxisProfileToolpath( SerializationInfo info, StreamingContext context ) : base( info, context )
        {
            this.CutParameters2 = DocumentResourceFiles.GetValueOrDefault<MultipleCutParameters>( info, "MultipleCutParameters" );
        }

        [OnDeserialized]
        void OnDeserialized( StreamingContext context )
        {
            // Rebuilds Curves from the staged array; an entry that is not a ThreeAxisProfileCurve
            // is added as null by the as cast, and the array is dropped afterwards.
            this.Curves = new List<ProfileCurve>();

            if( this.serializedCurves != null )
            {
                foreach( var serializedProfileCurve in this.serializedCurves )
                    this.Curves.Add( serializedProfileCurve as ThreeAxisProfileCurve );

                this.serializedCurves = null;
            }
        }

        /*--------------------------------------------*/
        /*-----------------Methods-------------------*/
        /*--------------------------------------------*/

        internal override Toolpath Duplicate( bool deep, bool duplicator )
        {
            return new ThreeAxisProfileToolpath( this, deep, duplicator );
        }

        /*--------------------------------------------*/
        /*--------------- Serialization --------------*/
        /*--------------------------------------------*/

        /*--------------- GetData --------------------*/

        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );

            // The serialization constructor reads this value back with the same key.
            info.AddValue( "MultipleCutParameters", this.CutParameters2 );
        }
    }
}
