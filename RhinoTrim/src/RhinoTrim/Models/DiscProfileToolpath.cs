/*
 * Disc-cutter variant of the profile toolpath: it tags itself with the DiscProfile type and relies
 * on ProfileToolpath for its parameters, curve list, generation and the array and mirror cuts. It
 * adds no fields of its own, so serialization writes only base data. After the base serialization
 * constructor has staged the curve array, the deserialization callback turns it back into the live
 * list of disc curves.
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
    internal class DiscProfileToolpath : ProfileToolpath
    {
        /*--------------------------------------------*/
        /*----------------- Construct ----------------*/
        /*--------------------------------------------*/

        /*------------------ Constructor -------------*/

        internal DiscProfileToolpath() : base()
        {
            this.Type = ToolpathType.DiscProfile;
            // A new toolpath starts with an empty EndId, and the mirror cut looks its frame up by
            // that id before falling back to StartPoint and Axis.
            this.EndId = Guid.Empty;
        }

        /*--------- Copy Protected Constructor -------*/

        internal DiscProfileToolpath( DiscProfileToolpath source, bool deep, bool duplicator ) : base( source, deep, duplicator )
        {
            this.Type = ToolpathType.DiscProfile;
        }

        /*----------- Serialization Constructor ------*/

        internal DiscProfileToolpath( SerializationInfo info, StreamingContext context ) : base( info, context )
        {
        }

        [OnDeserialized]
        void OnDeserialized( StreamingContext context )
        {
            // Rebuilds the list from the array staged by the base serialization constructor; an
            // entry that is not a DiscProfileCurve is added as null by the as cast.
            this.Curves = new List<ProfileCurve>();

            if( this.serializedCurves != null )
            {
                foreach( var serializedProfileCurve in this.serializedCurves )
                    this.Curves.Add( serializedProfileCurve as DiscProfileCurve );

                // Drops the staged array once its curves are in Curves.
                this.serializedCurves = null;
            }
        }

        /*--------------------------------------------*/
        /*-----------------Methods-------------------*/
        /*--------------------------------------------*/

        internal override Toolpath Duplicate( bool deep, bool duplicator )
        {
            return new DiscProfileToolpath( this, deep, duplicator );
        }

        /*--------------------------------------------*/
        /*--------------- Serialization --------------*/
        /*--------------------------------------------*/

        /*--------------- GetData --------------------*/

        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );
        }
    }
}
