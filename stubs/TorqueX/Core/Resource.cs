// Stand-in for the Torque X engine: resources (fonts) handed out by the ResourceManager. A resource is made when
// first asked for and can be made (a font needs the graphics device), and kept from then on.
using System;

namespace GarageGames.Torque.Core
{
    public partial class Resource<T> where T : class
    {
        readonly Func<T> _maker;
        T _instance;

        internal Resource(Func<T> maker) { _maker = maker; }

        /// <summary>The resource; null while it cannot be made yet.</summary>
        public T Instance
        {
            get
            {
                if (_instance == null) lock (_maker) if (_instance == null) _instance = _maker();
                return _instance;
            }
        }
    }
}
