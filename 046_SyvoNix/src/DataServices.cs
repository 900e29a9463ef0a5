using System.Linq;
using System.Web;

using CyviVia.DataServices;

namespace SyvoNix
{
    public class DataServices
    {
        private IDatabase _db;
        public IDatabase DB
        {
            get { return _db; }
            set { _db = value; }
        }

        /// <summary>
        /// Obtains the database instance from the provider.
        /// </summary>
        private void Setup()
        {
            _db = DBProvider.GetDatabaseInstance();
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DataServices()
        {
            Setup();
        }
    }
}
