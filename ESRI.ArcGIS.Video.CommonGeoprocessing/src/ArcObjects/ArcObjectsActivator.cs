/*
 * Builds a lookup from ESRI managed wrapper types to COM ProgIDs, then uses it to decide how an
 * object is created. The lookup is built from a fixed table of ProgIDs and from the ESRI
 * assemblies already loaded into the current AppDomain. New and CreateSingleton both check the
 * lookup for TClass. A mapped type is created from its ProgID through COM activation, and an
 * unmapped type is created through its default constructor. The static constructor fills the
 * shared dictionary once, before either public method can run, so assemblies loaded after that
 * moment never add entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Threading;

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.ArcObjects
{
    //IMPORTANT: The IActivator pattern exists to provide a means to instantiate COM coclasses from 
    //single-thread-apartment (STA) threads in hybrid .NET applications such as ArcMap. This class should
    //NOT be used to manage (assumed free-threaded) .NET object lifetimes.
    public static class ArcObjectsActivator
    {
        /// <summary>
        /// Maps managed wrapper types, both classes and interfaces, to the ProgID used to activate
        /// them through COM. It is written only by the static constructor.
        /// </summary>
        private static readonly IDictionary<Type, string> managedTypeToComType;

        /// <summary>
        /// Each row pairs a COM ProgID (column 0) with a class GUID (column 1). Only column 0 is
        /// read in this class. The ProgID drives three things: the assembly lookup, the managed
        /// type names, and the COM activation. A new row must therefore be spelled exactly,
        /// including case, because the dictionary lookup and Assembly.GetType are both
        /// case-sensitive.
        /// </summary>
        private static readonly string[,] arcObjectsSingletonGuids = new string[,]
                                                                     {
                                                                         {
                                                                             "esriDataSourcesGDB.AccessWorkspaceFactory",
                                                                             "dd48c96a-d92a-11d1-aa81-00c04fa33a15"
                                                                         },
                                                                         {
                                                                             "esriTrackingAnalyst.ActionEnvironment",
                                                                             "1e18428c-86eb-4678-a987-f8157feb77cf"
                                                                         },
                                                                         {
                                                                             "esriAnimation.AGAnimationUtils",
                                                                             "2835514b-1a02-4142-8474-31d48d9063a8"
                                                                         },
                                                                         {
                                                                             "esriGISClient.AGSServerConnectionFactory",
                                                                             "7932a86e-f371-4c64-ab84-9e83dda2581b"
                                                                         },
                                                                         {
                                                                             "esriTrackingAnalyst.AMSWorkspaceFactory",
                                                                             "a677ab59-2fb8-11d5-b7e2-00010265adc5"
                                                                         },
                                                                         {
                                                                             "esriAnimationUI.AnimationControlsDialog",
                                                                             "0a44bca2-ec21-4ea3-85d3-a0aae57127e5"
                                                                         },
                                                                         {
                                                                             "esriAnimationUI.AnimationCreateKeyframeDialog",
                                                                             "8c253bb9-4da2-4ab5-aceb-c6686006c37a"
                                                                         },
                                                                         {
                                                                             "esriAnimationUI.AnimationFromPathDialog",
                                                                             "dfde1249-74bb-48d3-aae8-b3155f25fd52"
                                                                         },
                                                                         {
                                                                             "esriAnimationUI.AnimationLayerGroupDialog",
                                                                             "ebf7b926-ee3c-4773-b81e-a7fef23cd7ce"
                                                                         },
                                                                         {
                                                                             "esriAnimationUI.AnimationManagerDialog",
                                                                             "f68848ca-f6af-40aa-8eaf-3305890aee5c"
                                                                         },
                                                                         {
                                                                             "esri3DAnalyst.AnimationTypeCamera",
                                                                             "500f4707-a798-11d5-b2a0-00508bcdde28"
                                                                         },
                                                                         {
                                                                             "esriGlobeCore.AnimationTypeGlobeCamera",
                                                                             "d4565495-e2f9-4d89-a8a7-d0b69fd7a424"
                                                                         },
                                                                         {
                                                                             "esriGlobeCore.AnimationTypeGlobeLayer",
                                                                             "7ccba704-3933-4d7a-8e89-4dfee88aa937"
                                                                         },
                                                                         {
                                                                             "esri3DAnalyst.AnimationTypeLayer",
                                                                             "24aa4279-adf3-11d5-b2a0-00508bcdde28"
                                                                         },
                                                                         {
                                                                             "esriAnimation.AnimationTypeMapLayer",
                                                                             "0a965644-11f1-4901-a0cf-9989bfd27b6d"
                                                                         },
                                                                         {
                                                                             "esriAnimation.AnimationTypeMapView",
                                                                             "fd22a714-0eef-4312-8703-d81e5476e28a"
                                                                         },
                                                                         {
                                                                             "esri3DAnalyst.AnimationTypeScene",
                                                                             "24aa427a-adf3-11d5-b2a0-00508bcdde28"
                                                                         },
                                                                         {
                                                                             "esriAnimation.AnimationTypeTimeLayer",
                                                                             "a85b10a9-9eab-4f93-9259-5fbae98000eb"
                                                                         },
                                                                         {
                                                                             "esriFramework.AppRef",
                                                                             "e1740ec5-9513-11d2-a2df-0000f8774fb5"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesFile.ArcInfoWorkspaceFactory",
                                                                             "1d887452-d9f2-11d1-aa81-00c04fa33a15"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesFile.CadWorkspaceFactory",
                                                                             "9e2c27ce-62c6-11d2-9aed-00c04fa33299"
                                                                         },
                                                                         {
                                                                             "esriDisplay.CieLabConversion",
                                                                             "137e39dc-3e98-11d2-aaf7-00c04fa334b3"
                                                                         },
                                                                         {
                                                                             "esriControls.CommandsEnvironment",
                                                                             "46d9c72e-4dc2-4589-b809-a51fc4a57684"
                                                                         },
                                                                         {
                                                                             "esri3DAnalystUI.DddEnvironment",
                                                                             "94305472-592e-11d4-80ee-00c04fa0adf8"
                                                                         },
                                                                         {
                                                                             "esriGeodatabase.DddServerEnvironment",
                                                                             "3b6c52a4-7231-4189-b341-c30e7fb58bcf"
                                                                         },
                                                                         {
                                                                             "esri3DAnalystUI.DDDToolbarEnvironment",
                                                                             "2d73b143-8f1c-11d4-a10f-00508bd60cb9"
                                                                         },
                                                                         {
                                                                             "esriGeodatabase.DEGdbUtilities",
                                                                             "48f71b4d-72ce-42aa-a45c-5c180f6e78e8"
                                                                         },
                                                                         {
                                                                             "esriGeoprocessing.DEUtilities",
                                                                             "f0c2aa3e-b2f1-4208-9843-6a3c70a4680a"
                                                                         },
                                                                         {
                                                                             "esriCarto.DummyGraduatedMarkerLayer",
                                                                             "238ccd1a-7fbc-11d2-87dc-0000f8751720"
                                                                         },
                                                                         {
                                                                             "esriCarto.DummyLayer",
                                                                             "238ccd19-7fbc-11d2-87dc-0000f8751720"
                                                                         },
                                                                         {
                                                                             "esriControls.EngineEditor",
                                                                             "4afaf64d-0cb2-4adb-bc88-9fb07548d10d"
                                                                         },
                                                                         {
                                                                             "esriControls.EngineNetworkAnalystEnvironment",
                                                                             "7da28a78-4027-4cc8-a8c3-fd31c6f22e9e"
                                                                         },
                                                                         {
                                                                             "esriSystem.EnvironmentManager",
                                                                             "8a626d49-5f5e-47d9-9463-0b802e9c4167"
                                                                         },
                                                                         {
                                                                             "esriSystemUtility.ErrorDialog",
                                                                             "40accbda-720a-4b17-980b-b173f791958e"
                                                                         },
                                                                         {
                                                                             "esriSystemUtility.ErrorMessage",
                                                                             "672fb3aa-c6de-44e0-b767-c53d33ef9879"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesOleDB.ExcelWorkspaceFactory",
                                                                             "30f6f271-852b-4ee8-bd2d-099f51d6b238"
                                                                         },
                                                                         {
                                                                             "esriSystem.ExtensionManager",
                                                                             "6120bc0a-3d90-4274-97ca-713c41f1faff"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesGDB.FileGDBWorkspaceFactory",
                                                                             "71fe75f0-ea0c-4406-873e-b7d53748ae7e"
                                                                         },
                                                                         {
                                                                             "esriCatalogUI.FindDialog",
                                                                             "ad0b37a9-d396-11d3-a6f3-0008c7d3ae50"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesRaster.FormatList",
                                                                             "53b7c0b9-41fb-4b00-b51a-fa5cc5b785fe"
                                                                         },
                                                                         {
                                                                             "esriGeodatabase.GeoDatabaseHelper",
                                                                             "4e35da0b-c5d1-4ac9-bd62-b36b4155ee4b"
                                                                         },
                                                                         {
                                                                             "esriArcGlobe.GMxEffectsToolbarEnvironment",
                                                                             "3eafa611-dc74-4c29-bab6-c401e7c76ac6"
                                                                         },
                                                                         {
                                                                             "esriGlobeCore.GPGlobeFunctionFactory",
                                                                             "9e8cedbd-fd6f-41d8-93a0-35207790ba08"
                                                                         }, {
                                                                                                                      "esriGeoprocessing.GPHolder",
                                                                                                                      "602b0005-0ad2-41f1-a831-c640d8586cad"
                                                                                                                  }, {
                                                                                                                         "esriSpatialAnalyst.GPSAUtil",
                                                                                                                         "0c4404c3-276c-475b-bf33-dd35082e5e3a"
                                                                                                                     }, {
                                                                                                                            "esriGeoprocessing.GPServerFunctionFactory",
                                                                                                                            "f8ac2c04-deec-43f4-86ef-246f91f12856"
                                                                                                                        }, {
                                                                                                                               "esriArcMapUI.GpsPositionDialog",
                                                                                                                               "f56723f3-063d-4b4a-89b9-f03afadf2078"
                                                                                                                           }, {
                                                                                                                                  "esriGeoprocessing.GPUtilities",
                                                                                                                                  "59e42101-2f33-4b6d-8cee-eed9d98d1957"
                                                                                                                              }, {
                                                                                                                                     "esriCatalogUI.GxCatalogROT",
                                                                                                                                     "04faa368-046b-4cfe-81cb-1c8201f9cad3"
                                                                                                                                 }, {
                                                                                                                                        "esriCatalog.GxDatabaseExtensions",
                                                                                                                                        "27E179F2-4F3E-11D3-9F52-00C04F6BDF06"
                                                                                                                                    }, {
                                                                                                                                           "esriCartoUI.IdentifyDialog",
                                                                                                                                           "f8aab776-8b1e-11d3-9f7a-00c04f6bc886"
                                                                                                                                       }, {
                                                                                                                                              "esriGISClient.IMSWorkspaceFactory",
                                                                                                                                              "bac84d58-fa9d-11d3-9f48-00c04f79927c"
                                                                                                                                          }, {
                                                                                                                                                 "esriDataSourcesGDB.InMemoryWorkspaceFactory",
                                                                                                                                                 "7f2bc55c-b902-43d0-a566-aa47ea9fda2c"
                                                                                                                                             }, {
                                                                                                                                                    "esriCarto.LabelEnvironment",
                                                                                                                                                    "76765b96-ce78-11d2-9f36-00c04f6bc6a5"
                                                                                                                                                }, {
                                                                                                                                                       "esriArcMapUI.LayerEffectsEnvironment",
                                                                                                                                                       "377aba22-2019-11d3-9f97-00c04f6bc78e"
                                                                                                                                                   }, {
                                                                                                                                                          "esriLocation.LocatorManager",
                                                                                                                                                          "e0f10b7a-eb7c-11d2-9f47-00c04f8ed1c4"
                                                                                                                                                      }, {
                                                                                                                                                             "esriGeodatabase.MemoryRelationshipClassFactory",
                                                                                                                                                             "2fc5c57b-eb92-4a61-bbc5-434e388bf3b9"
                                                                                                                                                         }, {
                                                                                                                                                                "esriSystem.MessageLogger",
                                                                                                                                                                "a2e96efd-d501-433b-941f-83447916b8f6"
                                                                                                                                                            }, {
                                                                                                                                                                   "esriGeodatabase.MetadataSynchronizer",
                                                                                                                                                                   "c10124ee-3648-445e-a16b-9d2755fbd690"
                                                                                                                                                               }, {
                                                                                                                                                                      "esriDisplay.MonitorSettings",
                                                                                                                                                                      "9db25fe0-3c75-11d2-aaf6-00c04fa334b3"
                                                                                                                                                                  }, {
                                                                                                                                                                         "esriControls.MyPlaceCollection",
                                                                                                                                                                         "83307360-8be1-4df2-b301-1e619a965b5c"
                                                                                                                                                                     }, {
                                                                                                                                                                            "esriNetworkAnalystUI.NADirectionsWindowManager",
                                                                                                                                                                            "bc36cf3b-1fc1-461d-92df-ca51cdc9c84c"
                                                                                                                                                                        }, {
                                                                                                                                                                               "esriDataSourcesNetCDF.NetCDFWorkspaceFactory",
                                                                                                                                                                               "df61a9e1-b8e2-498f-bde5-98de42e801f9"
                                                                                                                                                                           }, {
                                                                                                                                                                                  "esriNetworkAnalystUI.NetworkIdentifyDialog",
                                                                                                                                                                                  "e4c692c6-f721-4ba4-a000-83893af482ae"
                                                                                                                                                                              }, {
                                                                                                                                                                                     "esriDataSourcesOleDB.OLEDBWorkspaceFactory",
                                                                                                                                                                                     "59158055-3171-11d2-aa94-00c04fa37849"
                                                                                                                                                                                 }, {
                                                                                                                                                                                        "esriDataSourcesFile.PCCoverageWorkspaceFactory",
                                                                                                                                                                                        "6de812d2-9ab6-11d2-b0d7-0000f8780820"
                                                                                                                                                                                    }, {
                                                                                                                                                                                           "esriSpatialAnalystUI.RasterAnalysisToolbarEnvironment",
                                                                                                                                                                                           "89daddfd-79ec-4f5e-8252-ae716a89ac15"
                                                                                                                                                                                       }, {
                                                                                                                                                                                              "esriDataSourcesRaster.RasterAttributeTableManager",
                                                                                                                                                                                              "fe143bf3-8d4e-415a-a7e9-a3ac29ab65a7"
                                                                                                                                                                                          }, {
                                                                                                                                                                                                 "esriCarto.RasterDefaultsEnv",
                                                                                                                                                                                                 "eb0d0573-c109-11d2-9f43-00c04f8ed21a"
                                                                                                                                                                                             },
                                                                         {
                                                                             "esriSpatialAnalystUI.RasterSettings",
                                                                             "8ac2f518-ed49-11d2-9f40-00c04f8ed1d7"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesRaster.RasterStatus",
                                                                             "83220700-5844-11d4-8d9b-00c04f5b87b2"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesRaster.RasterWorkspaceFactory",
                                                                             "4c91d963-3390-11d2-8d25-0000f8780535"
                                                                         },
                                                                         {
                                                                             "esriGeodatabase.RelQueryTableFactory",
                                                                             "9b4e4d0c-753a-43bb-83fb-ba16f6652e1c"
                                                                         },
                                                                         {
                                                                             "esriSpatialAnalystUI.SAExtension",
                                                                             "3c5059fe-9f15-401a-94ed-eed914d73e3e"
                                                                         },
                                                                         {
                                                                             "esriSchematic.SchematicProjectMgr",
                                                                             "c578262a-16c2-4f5a-a526-d738addc8208"
                                                                         },
                                                                         {
                                                                             "esriSchematic.SchematicWorkspaceFactory",
                                                                             "e18fc71c-fda7-4c7b-a824-c024d7900b5d"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesGDB.ScratchWorkspaceFactory",
                                                                             "06dc8e4c-951c-11d2-ae75-080009ec732a"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesFile.SDCWorkspaceFactory",
                                                                             "34dae34f-dbe2-409c-8f85-ddbb46138011"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesGDB.SdeWorkspaceFactory",
                                                                             "d9b4fa40-d6d9-11d1-aa81-00c04fa33a15"
                                                                         },
                                                                         {
                                                                             "esriCarto.SelectionEnvironment",
                                                                             "e3875b71-d9f5-11d1-add4-080009ec732a"
                                                                         },
                                                                         {
                                                                             "esriDisplay.ServerStyleGallery",
                                                                             "9cdcf7da-63b8-4f23-b769-1db1bceadd35"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesFile.ShapefileWorkspaceFactory",
                                                                             "a06adb96-d95c-11d1-aa81-00c04fa33a15"
                                                                         },
                                                                         {
                                                                             "esriGeometry.SpatialReferenceEnvironment",
                                                                             "7b5b7020-c4f6-11d1-bc92-0000f875bcce"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesFile.StreetMapWorkspaceFactory",
                                                                             "ae2469e8-e110-4cd6-b3f4-a756cbf921ca"
                                                                         },
                                                                         {
                                                                             "esriFramework.StyleGallery",
                                                                             "ac0e9827-91cb-11d1-8813-080009ec732a"
                                                                         },
                                                                         {
                                                                             "esri3DAnalyst.SxAnimationEnvironment",
                                                                             "592d0b58-82ad-11d5-b29b-00508bcdde28"
                                                                         },
                                                                         {
                                                                             "esriArcScene.SxEffectsToolbarEnvironment",
                                                                             "80e3f11d-c4bb-11d4-b27e-00508bcdde28"
                                                                         },
                                                                         {
                                                                             "esriDisplay.SymbologyEnvironment",
                                                                             "65856cd8-ad04-11d3-9fc2-00c04f6bc8dd"
                                                                         },
                                                                         {
                                                                             "esriSystem.SystemHelper",
                                                                             "be49d696-3c46-4b81-960b-f67d1bbd238d"
                                                                         },
                                                                         {
                                                                             "esriTrackingAnalystUI.TAExtension",
                                                                             "d53bf20f-24fb-11d4-b34c-00104ba2abcc"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesOleDB.TextFileWorkspaceFactory",
                                                                             "72ce59ec-0be8-11d4-ae03-00c04fa33a15"
                                                                         },
                                                                         {
                                                                             "esriGeometry.TexturePersistenceProperties",
                                                                             "01cfeaf1-4d26-4084-84f8-7d2fda7c40d9"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesFile.TinWorkspaceFactory",
                                                                             "ad4e89d9-00a5-11d2-b1ca-00c04f8edeff"
                                                                         },
                                                                         {
                                                                             "esriTrackingAnalyst.TMS_MarshalHelper",
                                                                             "6e5bff39-dcc0-11d6-b861-00010265adc5"
                                                                         },
                                                                         {
                                                                             "esriGeoprocessing.ToolboxWorkspaceFactory",
                                                                             "e9231b31-2a34-4729-8de2-12cf39674b1b"
                                                                         },
                                                                         {
                                                                             "esriTrackingAnalyst.TrackingEnvironment",
                                                                             "ef13642c-42da-4095-8a5b-c4f9c6a7bbe3"
                                                                         },
                                                                         {
                                                                             "esriDataSourcesFile.VpfWorkspaceFactory",
                                                                             "397847f9-c865-11d3-9b56-00c04fa33299"
                                                                         },
                                                                         {
                                                                             "esriGISClient.WMSConnectionFactory",
                                                                             "f7c34345-87ce-4ab5-9ca8-2012d7241075"
                                                                         },
                                                                         {
                                                                             "esriGeodatabase.WorkspaceFactory",
                                                                             "FBF5715D-A05D-11D4-A64C-0008C711C8C1"
                                                                         },
                                                                         {
                                                                             "esriSystem.XMLTypeMapper",
                                                                             "dcb0f748-2d17-40b5-90c2-7d0b39660405"
                                                                         }
                                                                     };

        /// <summary>
        /// The map is built once, here, from whatever is loaded at the time. After this constructor
        /// it is only read, which is why the public methods need no locking.
        /// </summary>
        static ArcObjectsActivator()
        {
            // The dictionary uses the default equality for Type, so a key matches only the exact
            // runtime type. A base class or derived class of a mapped wrapper does not match. It
            // must exist before the loop below, because every matching row writes into it.
            managedTypeToComType = new Dictionary<Type, string>();

            //It may be possible that the ADF assemblies are already loaded and created.
            var adfAssemblies = (from a in AppDomain.CurrentDomain.GetAssemblies()
                                 where a.FullName.StartsWith("ESRI")
                                 select a).ToDictionary(a => System.IO.Path.GetFileNameWithoutExtension(a.ManifestModule.ScopeName), a => a);

            // GetLength(0) is the number of rows, not the total element count. Each row has
            // exactly two columns.
            for (int i = 0, length = arcObjectsSingletonGuids.GetLength(0); i < length; ++i)
            {
                // Column 1, the GUID, is never read. Activation goes through the ProgID alone, so
                // a wrong GUID in a row changes nothing here, while a wrong ProgID changes both
                // the type lookup and the activation. The ProgID is kept unchanged in its own
                // variable because it becomes the dictionary value.
                var progId = arcObjectsSingletonGuids[i, 0];
                // typePrefix is reshaped step by step into a managed type name, while progId stays
                // the raw ProgID. The two must stay separate, because Type.GetTypeFromProgID later
                // needs the exact original string and not the managed name.
                var typePrefix = progId;

                // The test is a prefix match, so any library whose name begins with "esriSystem"
                // also keeps its prefix. For example, "esriSystemUtility.ErrorDialog" passes the
                // test, becomes "ESRI.ArcGIS.esriSystemUtility.ErrorDialog", and gets the assembly
                // key "ESRI.ArcGIS.esriSystemUtility". Changing the test string would change which
                // assembly key those rows look for.
                if (!typePrefix.StartsWith("esriSystem"))
                {
                    // Every library except esriSystem loses its "esri" prefix.
                    // "esriDataSourcesGDB.AccessWorkspaceFactory" becomes
                    // "DataSourcesGDB.AccessWorkspaceFactory", while
                    // "esriSystem.EnvironmentManager" keeps its prefix.
                    typePrefix = typePrefix.Substring("esri".Length);
                }
                // This gives full managed names such as
                // "ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactory" and
                // "ESRI.ArcGIS.esriSystem.EnvironmentManager".
                typePrefix = "ESRI.ArcGIS." + typePrefix;
                // The assembly key is the managed name before its last dot. For example,
                // "ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactory" gives
                // "ESRI.ArcGIS.DataSourcesGDB". The result must equal a key built from a loaded
                // module's ScopeName, or the row is skipped.
                var assemblyName = System.IO.Path.GetFileNameWithoutExtension(typePrefix) ?? String.Empty;

                // TryGetValue fills this variable only when the key is present. The keys come from
                // the query above: each loaded assembly whose FullName begins with "ESRI" is keyed
                // by its manifest module's ScopeName with the extension removed. A module scope of
                // "ESRI.ArcGIS.DataSourcesGDB.dll", for example, gives the key
                // "ESRI.ArcGIS.DataSourcesGDB". ToDictionary needs those keys to be distinct. A
                // repeated key would throw inside the static constructor, and the class would then
                // fail to initialize.
                System.Reflection.Assembly assembly;
                // Rows whose assembly is not already loaded are silently skipped. Types from those
                // assemblies then fall through to plain default construction in New and
                // CreateSingleton.
                if (!adfAssemblies.TryGetValue(assemblyName, out assembly)) continue;

                // The coclass wrapper is the interface name plus "Class", for example
                // "ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass". GetType returns null
                // rather than throwing when the name is absent.
                var classType = assembly.GetType(typePrefix + "Class");
                // The interface is searched for only in the same assembly as the class wrapper, by
                // its full name without the "Class" suffix, for example
                // "ESRI.ArcGIS.esriSystem.EnvironmentManager" in the assembly keyed
                // "ESRI.ArcGIS.esriSystem". A row can therefore add zero, one or two entries,
                // depending on which of the two names the assembly actually defines.
                var interfaceType = assembly.GetType(typePrefix);

                // Writing through the indexer, instead of calling Add, keeps a repeated type from
                // throwing inside the static constructor. The last matching row wins.
                if (classType != null)
                    managedTypeToComType[classType] = progId;

                // Both the class wrapper and the interface map to the same ProgID, so either can
                // be passed as TClass.
                if (interfaceType != null)
                    managedTypeToComType[interfaceType] = progId;
            }
        }

        /// <summary>
        /// Create a new ArcObjects COM-based instance given the managed wrapper type to be instantiated.
        /// </summary>
        /// <typeparam name="TInterface">The ArcObjects COM-based interface (must be bound to a valid COM class).</typeparam>
        /// <typeparam name="TClass">The managed wrapper type to be instantiated.</typeparam>
        /// <returns>The activated ArcObjects COM instance.</returns>
        /// <remarks>If the managed type is an ArcObjects class, the underlying COM source is used. 
        /// If the managed type is not an ArcObjects type, an attempt will be made to activate the type normally. 
        /// This guarantees that generic types only bound to ArcObjects interfaces will still work.</remarks>
        public static TInterface New<TInterface, TClass>()
            where TInterface : class
            where TClass : class, new()
        {
            // The lookup key is TClass, not TInterface. Which path is taken depends only on
            // whether the exact wrapper type was found in a loaded assembly when the class was
            // initialized. TInterface matters only for the cast of the result.
            var managedType = typeof(TClass);

            // When the lookup succeeds, this holds the ProgID taken from column 0 of the table,
            // for example "esriDataSourcesGDB.AccessWorkspaceFactory". It is left unassigned for
            // use when the lookup fails.
            string comType;
            // The mapped case activates by ProgID instead of calling the wrapper's constructor.
            // The COM object is then created through the registered class, as the note at the top
            // of the class requires.
            if (managedTypeToComType.TryGetValue(managedType, out comType))
            {
                // With this overload, an unregistered ProgID yields null rather than an exception.
                // Activator.CreateInstance then throws ArgumentNullException.
                var comTypeRef = Type.GetTypeFromProgID(comType);
                // The cast throws InvalidCastException if the created object does not implement
                // TInterface.
                return (TInterface)Activator.CreateInstance(comTypeRef);
            }

            //Not an ArcObjects type: Create by default constructor.
            return (TInterface)Activator.CreateInstance(managedType);
        }

        /// <summary>
        /// The ProgID is looked up once, when this method runs. The delegate handed to Singleton
        /// only performs the creation, so any creation failure surfaces whenever Singleton invokes
        /// it, not here.
        /// </summary>
        public static Singleton<TInterface> CreateSingleton<TInterface, TClass>()
            where TInterface : class
            where TClass : class, new()
        {
            // As in New, only the exact TClass is looked up. The choice between ProgID activation
            // and default construction is made once, here, and is fixed inside the delegate. Later
            // changes to loaded assemblies therefore have no effect on a Singleton that already
            // exists.
            var managedType = typeof(TClass);

            // This holds the ProgID only when TClass is in the map. It is read just once, to
            // resolve the COM Type before the delegate is built.
            string comType;
            // Exactly one of the two branches assigns this delegate. Both branches capture local
            // variables (comTypeRef or managedType), so each call to CreateSingleton produces its
            // own closure and its own Singleton.
            Func<TInterface> activator;

            // The map is only read after the static constructor has finished, so this lookup gives
            // the same answer on every call for a given TClass.
            if (managedTypeToComType.TryGetValue(managedType, out comType))
            {
                // The Type is resolved outside the lambda, so every invocation of the delegate
                // reuses it. If the ProgID is unregistered, comTypeRef is null and each invocation
                // throws ArgumentNullException.
                var comTypeRef = Type.GetTypeFromProgID(comType);
                // Each call to this delegate runs Activator.CreateInstance again, so each call
                // creates a new COM object. Whether more than one object is ever created depends
                // on how often Singleton invokes the delegate. The cast to TInterface is checked
                // on every call and throws InvalidCastException if the created object does not
                // implement TInterface.
                activator = () => (TInterface)Activator.CreateInstance(comTypeRef);
            }
            else
            {
                //Not an ArcObjects type: Create by default constructor.
                activator = () => (TInterface)Activator.CreateInstance(managedType);
            }

            // When, and how often, the delegate runs is decided by Singleton, not by this method.
            return new Singleton<TInterface>(activator);
        }
    }
}
