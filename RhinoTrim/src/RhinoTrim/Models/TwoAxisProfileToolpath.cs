/*
 * Two-axis profile toolpath: it tags itself with the TwoAxisProfile type and adds one
 * MultipleCutParameters value, CutParameters3, to the shared profile data. The copy constructor
 * behind Duplicate copies it, and serialization stores it under the key MultipleCutParameters. The
 * deserialization callback turns the staged curve array back into two-axis curves.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Rhino;

namespace RhinoTrim.Models
{
    /*================================================*/

    [Serializable]
    internal class TwoAxisProfileToolpath : ProfileToolpath
    {
        /// <summary>
        /// Written and read under the key MultipleCutParameters, the same key the three-axis
        /// toolpath uses for its own field.
        /// </summary>
        internal MultipleCutParameters CutParameters3;

        /*--------------------------------------------*/
        /*----------------- Construct ----------------*/
        /*--------------------------------------------*/

        /*------------------ Constructor -------------*/

        internal TwoAxisProfileToolpath() : base()
        {
            this.Type = ToolpathType.TwoAxisProfile;
            // Starts with an empty EndId, so the mirror cut falls back to StartPoint and Axis
            // unless FindFrame returns a frame for that id.
            this.EndId = Guid.Empty;
        }

        /*--------- Copy Protected Constructor -------*/

        internal TwoAxisProfileToolpath( TwoAxisProfileToolpath source, bool deep, bool duplicator ) : base( source, deep, duplicator )
        {
            this.Type = ToolpathType.TwoAxisProfile;
            this.CutParameters3 = source.CutParameters3;
        }

        /*----------- Serialization Constructor ------*/

        internal TwoAxisProfileToolpath( SerializationInfo info, StreamingContext context ) : base( info, context )
        {
            this.CutParameters3 = DocumentResourceFiles.GetValueOrDefault<MultipleCutParameters>( info, "MultipleCutParameters" );
        }

        [OnDeserialized]
        void OnDeserialized( StreamingContext context )
        {
            // Rebuilds Curves from the staged array; an entry that is not a TwoAxisProfileCurve is
            // added as null by the as cast, and the array is dropped afterwards.
            this.Curves = new List<ProfileCurve>();

            if( this.serializedCurves != null )
            {
                foreach( var serializedProfileCurve in this.serializedCurves )
                    this.Curves.Add( serializedProfileCurve as TwoAxisProfileCurve );

                this.serializedCurves = null;
            }
        }

        /*--------------------------------------------*/
        /*-----------------Methods-------------------*/
        /*--------------------------------------------*/

        internal override Toolpath Duplicate( bool deep, bool duplicator )
        {
            return new TwoAxisProfileToolpath( this, deep, duplicator );
        }

        /*--------------------------------------------*/
        /*--------------- Serialization --------------*/
        /*--------------------------------------------*/

        /*--------------- GetData --------------------*/

        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );

            // The serialization constructor reads this value back with the same key.
            info.AddValue( "MultipleCutParameters", this.CutParameters3 );
        }
    }
}
