/*
 * Holds the return-code templates of one installer type and lets callers enumerate, index, save or
 * delete them. The typed factory sets Type, whose setter narrows the value, and then loads the
 * database rows whose Type column matches. The untyped factory starts with an empty list that Add
 * fills. The class is its own enumerator, so every walk over one instance shares the list and the
 * position kept in _iPosition. Save and Delete work through each item's own methods.
 */
using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using System.Collections;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class ReturnCodeTemplateCollection : IEnumerable, IEnumerator
    {
        private List<ReturnCodeTemplateItem> _templateItems;
        /// <summary>
        /// -1 means before the first item; MoveNext moves it forward and Current reads it.
        /// </summary>
        private int _iPosition = -1;
        private TYPES _type;

        private ReturnCodeTemplateCollection(TYPES type)
        {
            // Type is set before loading because LoadTemplateByType filters the database rows by
            // _type.
            Type = type;
            LoadTemplateByType();
        }

        private ReturnCodeTemplateCollection()
        {
            _templateItems = new List<ReturnCodeTemplateItem>();
        }

        public void Add(ReturnCodeTemplateItem item)
        {
            _templateItems.Add(item);
        }

        public void LoadTemplateByType()
        {
            // A reload clears the list first, so a second call replaces the items instead of
            // adding duplicates.
            if (_templateItems == null)
            {
                _templateItems = new List<ReturnCodeTemplateItem>();
            }
            else
            {
                _templateItems.Clear();
            }

            // No default template
            if (_type == TYPES.UNKNOWN)
                return;

            // The Type setter stores only MSI, POWERSHELL or GENERIC_EXE, so the UNKNOWN return
            // above is reached only when _type was never set through it.
            List<Exportable> temps = null;
			temps = Exportable.LoadFromDBByColumn(typeof(EReturnCodeTemplate), DBLoadSaveLevel.AllColumns, "Type", _type);
            foreach (EReturnCodeTemplate database_template in temps)
            {
                _templateItems.Add(ReturnCodeTemplateItem.GetInstance(database_template));
            }
        }

        #region Properties
        
        public TYPES Type
        {
            get
            {
                return _type;
            }
            set
            {
                // Any value other than MSI or POWERSHELL, UNKNOWN included, is stored as
                // GENERIC_EXE.
                switch (value)
                {
                    case TYPES.MSI:
                    case TYPES.POWERSHELL:
                        _type = value;
                        break;
                    default:
                        _type = TYPES.GENERIC_EXE;
                        break;
                }
            }
        }
        
        public int Count
        {
            get { return _templateItems.Count; }
        }

        public object Current
        {
            get
            {
                // Returns null before the first MoveNext and after the walk has passed the end.
                if (_iPosition >= 0 && _iPosition < _templateItems.Count)
                {
                    return _templateItems[_iPosition];
                }
                return null;
            }
        }

        public ReturnCodeTemplateItem this[int i]
        {
            get
            {
                // An out-of-range index gives a new empty item from GetInstance instead of
                // throwing; for example, this[5] on a three-item collection.
                if ((i < 0) || i >= _templateItems.Count)
                {
                    return ReturnCodeTemplateItem.GetInstance();
                }
                return _templateItems[i];
            }
        }

        #endregion

        #region IEnumerable Interface Methods

        public IEnumerator GetEnumerator()
        {
            // Each foreach restarts at the first item because the position is reset here and the
            // collection itself is returned, so two walks running at once on one instance move the
            // same position.
            _iPosition = -1;
            return this;
        }

        public bool MoveNext()
        {
            // With Count 3 the position goes -1, 0, 1, 2, and the fourth call returns false. An
            // empty list returns false at once because -1 is not below -1.
            if (_iPosition < _templateItems.Count - 1)
            {
                _iPosition++;
                return true;
            }
            else
                return false;
        }

        public void Reset()
        {
            _iPosition = -1;
        }

        #endregion

        public void Save()
        {
            foreach (ReturnCodeTemplateItem template in _templateItems)
            {
                template.Save();
            }
        }

        public bool Delete(int templateId)
        {
            for (int i = 0; i < _templateItems.Count; i++)
            {
                // Only the first item with a matching ID is deleted from the database and removed
                // from the list; false means nothing matched.
                if (_templateItems[i].ID == templateId)
                {
                    _templateItems[i].Delete();
                    _templateItems.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        public bool Delete(string templateGuid)
        {
            for (int i = 0; i < _templateItems.Count; i++)
            {
                if (_templateItems[i].Guid == templateGuid)
                {
                    _templateItems[i].Delete();
                    _templateItems.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        #region Public Static Methods

        public static ReturnCodeTemplateCollection GetInstance()
        {
            return new ReturnCodeTemplateCollection();
        }

        public static ReturnCodeTemplateCollection GetInstance(TYPES t)
        {
            return new ReturnCodeTemplateCollection(t);
        }

        /// <summary>
        /// Deletes through the data layer only; a collection already loaded still holds the item.
        /// </summary>
        public static void DeleteById(int id)
        {
            EReturnCodeTemplate.DeleteByID(id);
        }

        public static void DeleteByGuid(string guid)
        {
            EReturnCodeTemplate.DeleteByGUID(guid);
        }

        #endregion
    }
}
