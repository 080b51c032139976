/*
 * Holds an assembly with the path it came from and whether it was found missing, plus a flag used
 * while the start path list is edited. Each property reads and writes its field directly.
 */
using System;
using System.Reflection;

namespace DotNetBrowser
{
    [Serializable]
    public class UserAssembly{
        protected Assembly _assembly;
        protected bool _missing;
        protected string _path;
        protected bool _markedForRemoval; // only used when editing start path list.

        public UserAssembly(){}
        /// <summary>
        /// The removal flag stays false here.
        /// </summary>
        public UserAssembly(Assembly assembly, string path, bool missing){
            this._assembly = assembly;
            this._path = path;
            this._missing = missing;
        }
        public Assembly Assembly {
            get { return _assembly; }
            set { _assembly = value; }
        }
        public string Path {
            get { return _path; }
            set { _path = value; }
        }
        public bool Missing {
            get { return _missing; }
            set { _missing = value; }
        }
        public bool MarkedForRemoval {
            get { return _markedForRemoval; }
            set { _markedForRemoval = value; }
        }
    }
}
