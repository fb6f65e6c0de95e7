// Stand-in for the Torque X engine: resources (fonts, textures) handed out by the ResourceManager.
using System;

namespace GarageGames.Torque.Core
{
    public partial class Resource<T> where T : class
    {
        public Resource(T instance) { Instance = instance; }
        public T Instance { get; private set; }
        public bool IsNull { get { return Instance == null; } }
    }
}
