/*
 * Creates ArcObjects spatial references from a numeric coordinate system id, from a definition
 * string, or from a PRJ file. The PRJ file is given either as a full path or as a path relative to
 * an ArcGIS install directory read from the registry. It also compares two references. Each
 * creation method gets its own factory from GetSpatialReferenceFactory. The install directory is
 * reached through the Singleton<string> fields, whose delegates call the runtime manager or the
 * registry lookup.
 */
#region Reference

using System;
using ESRI.ArcGIS.Video.CommonGeoprocessing.ArcObjects;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Threading;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using Microsoft.Win32;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Properties;
using System.IO;
using System.Linq;

#endregion

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions
{
    public static class SpatialReferenceExtensions
    {
        public const string PrjWgs1984 = @"Coordinate Systems\Geographic Coordinate Systems\World\WGS 1984.prj";

        /// <summary>
        /// Matched as case-insensitive prefixes of the subkey names under SOFTWARE\ESRI.
        /// </summary>
        private static string[] products = new string[] {"desktop", "server"};

        #region Spatial reference creation
        public static readonly Singleton<string> currentArcGisPath = new Singleton<string>(() => RuntimeManager.ActiveRuntime.Path);
        public static readonly Singleton<string> desktopOrServerArcGisPath = new Singleton<string>(() => GetArcGisPathFromRegistry(products));

        public static readonly string wgs1984PrjString = Resources.Wgs1984PrjString;

        static string GetArcGisPathFromRegistry(params string[] productsToTry)
        {
            string result = string.Empty;

            // http://social.msdn.microsoft.com/forums/vstudio/en-US/c72119a1-c0df-41c5-ac50-62126dff37af/c-fastest-way-to-read-key-subkeys-and-subvalues-in-registry
            // http://msdn.microsoft.com/en-us/library/microsoft.win32.registry.localmachine.aspx
            try
            {
                var registryKey64 = Registry.LocalMachine;
                var esriSoftware = registryKey64.OpenSubKey(@"SOFTWARE\ESRI");

                if (esriSoftware != null)
                {
                    string[] productVersionInstalled = esriSoftware.GetSubKeyNames();

                    // Pairs every installed subkey with every product prefix; the filter then
                    // keeps subkeys starting with a prefix, e.g. subkeys {"Desktop1", "Server1",
                    // "Other"} give "Desktop1" and "Server1". Distinct drops a subkey that matched
                    // more than one prefix.
                    var values = from k in productVersionInstalled
                                 from p in productsToTry
                                 select new {k, p};

                    var keys = from a in values
                               where a.k.ToLower().StartsWith(a.p.ToLower())
                               select a.k;

                    var distinctKeys = keys.Distinct();
                    // The first subkey in registry order that has an InstallDir value wins; the
                    // order of productsToTry does not set priority.
                    foreach (var key in distinctKeys)
                    {
                        RegistryKey subkey = esriSoftware.OpenSubKey(key);
                        if (subkey != null)
                        {
                            object value = subkey.GetValue("InstallDir");
                            if (value != null)
                            {
                                result = value.ToString();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while reading the registry surfaces as this exception, and the
                // original exception is not kept. A missing ESRI key or InstallDir does not throw
                // but leaves result empty.
                throw new InvalidOperationException("ArcGIS Desktop or Server is not installed. Cannot retrieve a PRJ");
            }
            return result;
        }

        public static ISpatialReferenceFactory2 GetSpatialReferenceFactory()
        {
            var factory = ArcObjectsActivator.New<ISpatialReferenceFactory2, SpatialReferenceEnvironmentClass>();
            return factory;
        }

        public static ISpatialReference CreateSpatialReference(int coordinateSystemId)
        {
            ISpatialReferenceFactory2 factory = GetSpatialReferenceFactory();
            ISpatialReference spatialReference = factory.CreateSpatialReference(coordinateSystemId);

            // Set Tolerance and Resolution
            // http://help.arcgis.com/en/arcgisdesktop/10.0/help/index.html#/Defining_the_spatial_domain_and_resolution_of_a_geodatabase/00010000077z000000/
            var srTolerance = spatialReference as ISpatialReferenceTolerance;
            if (srTolerance != null)
            {
                // Each step runs only if the object supports that interface; otherwise the
                // reference is returned as the factory made it.
                srTolerance.SetDefaultXYTolerance();
            }

            var srResolution = spatialReference as ISpatialReferenceResolution;
            if (srResolution != null)
            {
                srResolution.ConstructFromHorizon();
            }
            return spatialReference;
        }

        public static ISpatialReference CreateSpatialReferenceFromPrj(string relativePath)
        {
            if (relativePath == null)
            {
                throw new ArgumentNullException("relativePath path must be non-null.");
            }
            
            // If the lookup returned an empty string, Path.Combine yields relativePath unchanged,
            // which FileInfo resolves against the current directory; a rooted relativePath is used
            // as is.
            var path = new FileInfo(Path.Combine(desktopOrServerArcGisPath.Value, relativePath));
            return CreateSpatialReferenceFromPrj(path);
        }

        public static ISpatialReference CreateSpatialReferenceFromPrj(FileInfo fullPath)
        {
            if (fullPath == null)
            {
                throw new NullReferenceException("fullPath must be non-null.");
            }

            // Checked first so that a missing file gives FileNotFoundException naming the full
            // path.
            if (!fullPath.Exists)
            {
                throw new FileNotFoundException("The PRJ file specified does not exist: " + fullPath.FullName);
            }

            ISpatialReferenceFactory2 factory = GetSpatialReferenceFactory();
            ISpatialReference spatialReference = factory.CreateESRISpatialReferenceFromPRJFile(fullPath.FullName);
            return spatialReference;
        }

        public static ISpatialReference CreateSpatialReferenceFromWkid(string wkid)
        {
            if (string.IsNullOrEmpty(wkid))
            {
                // An empty string is rejected here too.
                throw new ArgumentException("WKID must be non-null.", "wkid");
            }

            ISpatialReferenceFactory2 factory = GetSpatialReferenceFactory();
            ISpatialReference spatialReference;
            int factoryCode;
            // The string goes unchanged to CreateESRISpatialReference; the integer out value is
            // ignored.
            factory.CreateESRISpatialReference(wkid, out spatialReference, out factoryCode);
            return spatialReference;
        }

        public static ISpatialReference CreateSpatialReferenceWgs1984()
        {
            // Uses the definition string embedded in the resources, so it needs no registry lookup
            // or PRJ file.
            return CreateSpatialReferenceFromWkid(wgs1984PrjString);
        }

        /// <summary>
        /// Returns false if either reference is null. Called with instance syntax, sr.Equals(other)
        /// binds to object.Equals instead of this extension, because instance methods take
        /// precedence; call SpatialReferenceExtensions.Equals(a, b) to reach it.
        /// </summary>
        public static bool Equals(this ISpatialReference lhsSr, ISpatialReference rhsSr)
        {
            if (lhsSr == null || rhsSr == null)
            {
                return false;
            }

            // A reference that does not implement IClone throws InvalidCastException here.
            IClone lhs = (IClone) lhsSr;
            IClone rhs = (IClone) rhsSr;
            return lhs.IsEqual(rhs);
        }
        #endregion
    }
}
