/*
 * Deletes metadata rows from the METAOBJRELATIONS tree, its attribute relations and the
 * METAOBJECTS they point to. Three protected IDs are never deleted: the Custom Data container, the
 * Custom Data.Forms container and the Forms "Data Entry Date" attribute relation. The Database
 * property must be assigned before any cleanup runs. Each cleanup entry point first reloads the
 * protected IDs by walking Computer, then Custom Data, then Forms. A relation is removed only when
 * nothing references it, and an object is removed only once no relation points to it any more.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.Database.Utility
{
    public class Component
    {
        private CyviViaDatabase _database;
        /// <summary>
        /// These three IDs are recomputed at the start of each cleanup call, not once per instance.
        /// </summary>
        private int customDataObjRelID;
        private int customDataFormsObjRelID;
        private int cdfDataEntryDateObjAttrRelID;

        public Component()
        {
        }

        /// <summary>
        /// Write-only; CleanComponentsByObjRel, RemoveInvalidRelationships and
        /// RemoveOrphanedObjects throw when it has not been set.
        /// </summary>
        public CyviViaDatabase Database
        {
            set
            {
                _database = value;
            }
        }

        public int CustomDataObjRelID
        {
            get
            {
                return customDataObjRelID;
            }
            set
            {
                customDataObjRelID = value;
            }
        }

        public int CustomDataFormsObjRelID
        {
            get
            {
                return customDataFormsObjRelID;
            }
            set
            {
                customDataFormsObjRelID = value;
            }
        }

        public int CDFDataEntryDateObjAttrRelID
        {
            get
            {
                return cdfDataEntryDateObjAttrRelID;
            }
            set
            {
                cdfDataEntryDateObjAttrRelID = value;
            }
        }

        #region Public Methods

        // Cleans up relationships for components, such as deleting a CFDataEntry.
        public void CleanComponentsByObjRel( int metaObjRelationsID )
        {
            if( _database == null )
                throw new Exception( "Call the Database property first.");

            // First, figure out if this object relationship is attached to an object relationship
            // which is not Custom Data or Forms.
            SetCustomDataObjRelID();
            // Order matters: the Forms lookup reads the CustomDataObjRelID set just before it, and
            // the Data Entry Date lookup reads the Forms ID set here.
            SetCustomDataFormsObjRelID();
            SetCDFDataEntryObjAttrID();
            // True only when the node is neither protected container and has no attribute
            // relations and no child relations.
            bool canDelete = CanRemove( metaObjRelationsID );
            // The current object relationship references children.  We dig the the children and nuke those
            // while bringing up the rear to nuke the top.  Thanks metaobject relations!
            if( !canDelete )
            {
                // this foreach statement checks all of the children of the given metaObjRelationsID recursively
                System.Data.DataTable children = _database.ExecuteDataTableP( "SELECT METAOBJRELATIONS_IDN FROM METAOBJRELATIONS WHERE PARENTREL_IDN = ?", metaObjRelationsID );
                if( children != null )
                {
                    // Each child is cleaned depth-first, and each child is judged on its own by
                    // the same removability check.
                    foreach( System.Data.DataRow row in children.Rows )
                        CleanComponentsByObjRel( Convert.ToInt32( row[ "METAOBJRELATIONS_IDN" ] ) );
                }
                canDelete = CanRemove( metaObjRelationsID );
            }

            // The node itself is deleted only if it is removable, judged again after its children
            // have been cleaned.
            if( canDelete )
            {
                GetParentRelationship( metaObjRelationsID );
                // The object ID is read before the relation row is deleted, because it is stored
                // in that row.
                int metaObjectID = GetObjectID( metaObjRelationsID );

                RemoveObjRelationsID( metaObjRelationsID );

                // The object survives while any other relation still points to it.
                if( CanRemoveObject( metaObjectID ) )
                    RemoveObject( metaObjectID );
            }

        }

        // Cleans up relationships for attributes stored on a component.
        public void CleanMetaObjAttrRelations( int metaObjAttrRelationsID, int metaObjRelationsID, int metaAttributesID)
        {
            // First, figure out if this object relationship is attached to an object relationship
            // which is not Custom Data or Forms.
            SetCustomDataObjRelID();
            SetCustomDataFormsObjRelID();
            // Same order as in CleanComponentsByObjRel: each lookup depends on the ID set by the
            // call before it.
            SetCDFDataEntryObjAttrID();

            // if the metaObjAttrRelationsID matches the Data Entry Date attribute of a Custom Data Form
            // don't do anything.  Otherwise purge it from the database.
            if( metaObjAttrRelationsID != CDFDataEntryDateObjAttrRelID )
            {
                // Removes the attribute relation and its UNMODELEDDATA rows.
                RemoveMetaObjAttrRelationsID( metaObjAttrRelationsID );
                // Then walks upward from the owning relation, deleting relations left empty by
                // that removal.
                CleanOrphanObjRelations( metaObjRelationsID );

                CyviVia.ManagementSuite.Database.Utility.Attribute attr = new CyviVia.ManagementSuite.Database.Utility.Attribute();
                attr.Database = _database;

                // Cleanup at the parent attribute level
                attr.CleanAttribute( metaAttributesID );
            }
        }

        // Finds invalid relationships from the database and nukes them.
        // This should only become necessary in the case of a Failed removal attempt.
        // The really nice thing about this method being that it should only be needed in development cases.
        public void RemoveInvalidRelationships()
        {
            if( _database == null )
                throw new Exception( "Call the Database property first.");

            // Relations whose parent is -1 are treated as invalid.
            System.Data.DataTable resultTable = GetInvalidObjRelIDs();

            // Each invalid relation goes through CleanComponentsByObjRel, so it is deleted only
            // when the usual removability checks allow it.
            foreach( System.Data.DataRow row in resultTable.Rows )
            {
                // This is not an absolute method of removal, so other objects may be in use.
                // However, this is about as safe as we can get and still keep it all neat-o!
                CleanComponentsByObjRel( Convert.ToInt32( row["METAOBJRELATIONS_IDN"] ) );
            }
        }

        // Finds orphaned METAOBJECTS and nukes them
        public void RemoveOrphanedObjects()
        {
            if( _database == null )
                throw new Exception( "Call the Database property first.");

            // Finds objects that no relation references, excluding those with OBJTYPE 1.
            System.Data.DataSet resultTable = GetOrphanedObjects();

            // Each orphan is deleted by the ID in the first column, one statement per row.
            for( int x = 0; x < resultTable.Tables[ 0 ].Rows.Count; x++ )
                _database.ExecuteNonQueryP( "DELETE FROM METAOBJECTS WHERE METAOBJECTS_IDN = ?", Convert.ToInt32( resultTable.Tables[ 0 ].Rows[ x ].ItemArray[ 0 ] ) );
        }
        #endregion
        #region Private Methods

        // Loads the METAOBJRELATIONS_IDN for the Custom Data container.
        private void SetCustomDataObjRelID()
        {
            // Computer is looked up as a top-level relation with parent 0. If its relation ID were
            // 10, Custom Data's relation would be the row for the Custom Data object whose
            // PARENTREL_IDN is 10.
            int customDataObjId = GetObjectIDByName( "Computer" );
            int objRelID = GetObjRelID( customDataObjId, 0 );
            customDataObjId = GetObjectIDByName( "Custom Data" );
            objRelID = GetObjRelID( customDataObjId, objRelID );
            CustomDataObjRelID = objRelID;
        }

        // Loads the METAOBJRELATIONS_IDN for the CustomData.Forms container.
        private void SetCustomDataFormsObjRelID()
        {
            // Get the Object ID for Forms
            int formsObjId = GetObjectIDByName( "Forms" );
            // Get the Object ID for CustomData.Forms
            int objRelID = GetObjRelID( formsObjId, CustomDataObjRelID );
            CustomDataFormsObjRelID = objRelID;
        }

        private void SetCDFDataEntryObjAttrID()
        {
            // Reads the field directly; it holds the value just set through
            // CustomDataFormsObjRelID.
            CDFDataEntryDateObjAttrRelID = GetObjAttrRelationsID( "Data Entry Date", customDataFormsObjRelID );
        }

        private int GetObjRelID(string defName)
        {
            return _database.ExecuteScalarP( "SELECT METAOBJECTS_IDN FROM METAOBJECTS WHERE DEF = ?", defName );
        }

        private int GetObjRelID( int objectID, int parentID )
        {
            return _database.ExecuteScalarP( "SELECT METAOBJRELATIONS_IDN FROM METAOBJRELATIONS WHERE METAOBJECTS_IDN = ? AND PARENTREL_IDN = ?", objectID, parentID );
        }

        private int GetObjAttrRelationsID( string attrName, int objRelationsID )
        {
            // Joins attribute relations to METAATTRIBUTES so the attribute can be found by its DEF
            // name within one object relation.
            return _database.ExecuteScalarP( "SELECT METAOBJATTRRELATIONS_IDN FROM METAOBJATTRRELATIONS a, METAATTRIBUTES b WHERE a.METAOBJRELATIONS_IDN = ? AND a.METAATTRIBUTES_IDN = b.METAATTRIBUTES_IDN AND b.DEF = ?", objRelationsID, attrName );
        }

        private int GetObjectIDByName( string name )
        {
            return _database.ExecuteScalarP( "SELECT METAOBJECTS_IDN FROM METAOBJECTS WHERE DEF = ?", name );
        }

        private System.Data.DataSet GetOrphanedObjects()
        {
            string sqlQuery = "SELECT METAOBJECTS_IDN FROM METAOBJECTS WHERE METAOBJECTS_IDN NOT IN (SELECT DISTINCT METAOBJECTS_IDN FROM METAOBJRELATIONS) AND OBJTYPE != 1";
            return _database.ExecuteDataSet( sqlQuery );
        }

        private System.Data.DataTable GetInvalidObjRelIDs()
        {
            return _database.ExecuteDataTableP( "SELECT METAOBJRELATIONS_IDN FROM METAOBJRELATIONS WHERE PARENTREL_IDN = ?", -1 );
        }

        private void RemoveMetaObjAttrRelationsID( int metaObjAttrRelationsID )
        {
            // UNMODELEDDATA rows referencing the attribute relation are deleted before the
            // relation row itself.
            _database.ExecuteNonQueryP( "DELETE FROM UNMODELEDDATA WHERE METAOBJATTRRELATIONS_IDN = ?", metaObjAttrRelationsID );
            _database.ExecuteNonQueryP( "DELETE FROM METAOBJATTRRELATIONS WHERE METAOBJATTRRELATIONS_IDN = ?", metaObjAttrRelationsID );
        }

        // Given an Object Relationship ID, kill its parents until encountering a Custom Data.Forms container.
        private void CleanOrphanObjRelations( int metaObjRelationsID )
        {
            // Climbs toward the root and stops at the first relation that is protected or still
            // has attributes or children. For example, with Forms over A over B, emptying B
            // deletes B, then A if B was its only child, and then stops at Forms.
            while( CanRemove( metaObjRelationsID ) )
            {
                // The parent and object IDs are read first, because both come from the row about
                // to be deleted.
                int parentRel = GetParentRelationship( metaObjRelationsID );
                int metaObjectID = GetObjectID( metaObjRelationsID );

                RemoveObjRelationsID( metaObjRelationsID );

                if( CanRemoveObject( metaObjectID ) )
                    RemoveObject( metaObjectID );

                metaObjRelationsID = parentRel;
            }
        }

        private bool CanRemove( int metaObjRelationsID )
        {
            // set to true if there is no reason to exist in the AST.
            bool result = false;
            // this localized instance contains "CustomData.Forms" id (used to determine
            // if we cleanup the attribute from a CustomDataForm)
            // and CustomData has a ID as well.  This can happen when the AST is modeled
            // incorrectly and this link comes back poorly
            if( metaObjRelationsID != CustomDataObjRelID && metaObjRelationsID != CustomDataFormsObjRelID )
            {
                // if this is not a parent, means that one cannot kill it, because something
                // points to this item
                int metaObjRelLinks;
                // Any attribute relation still attached keeps the node alive.
                metaObjRelLinks = Convert.ToInt32( _database.ExecuteScalarP( "SELECT COUNT(METAOBJRELATIONS_IDN) FROM METAOBJATTRRELATIONS WHERE METAOBJRELATIONS_IDN = ?", metaObjRelationsID ) );
                if( metaObjRelLinks == 0 )
                {
                    // now we look to see if anyone is associataed with this object.  If yes, then do
                    // not kill it, no one else wants us.
                    metaObjRelLinks = Convert.ToInt32( _database.ExecuteScalarP( "SELECT COUNT(METAOBJRELATIONS_IDN) FROM METAOBJRELATIONS WHERE PARENTREL_IDN = ?", metaObjRelationsID ) );
                    // Any child relation also keeps it alive; only a node with neither is
                    // removable.
                    if( metaObjRelLinks == 0 )
                    {
                        // ye ol' kill flag.
                        result = true;
                    }
                }
            }
            return result;
        }

        private void RemoveObjRelationsID( int metaObjRelationsID )
        {
            _database.ExecuteNonQueryP( "DELETE FROM METAOBJRELATIONS WHERE METAOBJRELATIONS_IDN = ?", metaObjRelationsID );
        }

        /// <summary>
        /// Get the parent of the object at metaObjRelationsID.
        /// </summary>
        /// <param name="metaObjRelationsID"></param>
        /// <returns>
        /// The ID of the parent.
        /// </returns>
        public int GetParentRelationship( int metaObjRelationsID )
        {

            // Public, so callers outside this class can read a relation's parent; the scalar is
            // converted to int.
            return Convert.ToInt32( _database.ExecuteScalarP( "SELECT PARENTREL_IDN FROM METAOBJRELATIONS WHERE METAOBJRELATIONS_IDN = ?", metaObjRelationsID ) );

        }

        private int GetObjectID( int metaObjRelationsID )
        {
            return Convert.ToInt32( _database.ExecuteScalarP( "SELECT METAOBJECTS_IDN FROM METAOBJRELATIONS WHERE METAOBJRELATIONS_IDN = ?", metaObjRelationsID ) );
        }

        private bool CanRemoveObject( int metaObjectsID )
        {
            bool result = false;
            // safety measure.  if there is some other link in metaObjRelations, don't
            // kill the main object.  We're safe (barely)
            int metaObjLinks = Convert.ToInt32( _database.ExecuteScalarP( "SELECT COUNT(METAOBJRELATIONS_IDN) FROM METAOBJRELATIONS WHERE METAOBJECTS_IDN = ?", metaObjectsID ) );
            // Called after the relation row is deleted, so the deleted row no longer counts as a
            // link.
            if( metaObjLinks == 0 )
            {
                result = true;
            }
            return result;
        }

        private void RemoveObject( int metaObjectsID )
        {
            _database.ExecuteNonQueryP( "DELETE FROM METAOBJECTS WHERE METAOBJECTS_IDN = ?", metaObjectsID );
        }
        #endregion
    }

}
