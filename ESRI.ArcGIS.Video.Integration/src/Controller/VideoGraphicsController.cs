/*
 * Keeps one video item's map graphics in step with its telemetry: platform position with heading
 * and trail, frame centre, frame outline, a field-of-view wedge, plus separate user marks. Each
 * metadata event rewrites the vertex lists of five GraphicInfo entries and flags them dirty and
 * valid. Only when RefreshGraphics queues UpdateGraphicInfos on the WPF dispatcher are geometries
 * built, projected into MapSpatialReference and added to or updated in the externally assigned
 * GraphicTracker. Settings changes set dirty flags that this pass consumes. Marks have their own
 * tracker and list and can be saved to a point feature class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.EngineCore;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Functions;
using ESRI.ArcGIS.Video.Common.GraphicInfo;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.Model;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using log4net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    /// <summary>
    /// The VideoGraphicsController class handles the graphics shown on a map.
    /// </summary>
    public class VideoGraphicsController : AbstractNotifyPropertyChanged, IVideoGraphicsController, IDisposable
    {
        #region Private Members

        /// <summary>
        /// Shared by all instances; the event handlers and the save routine log the exceptions they
        /// catch here instead of letting them propagate.
        /// </summary>
        private static ILog log = ApplicationLog.GetLog(typeof(VideoGraphicsController));
        /// <summary>
        /// Filled once in the constructor with five keys (FrameCenter, FrameOutline, Platform,
        /// PlatformTrail, FieldOfView) and never replaced; only each entry's vertices, geometry,
        /// tracker Id and flags change afterwards.
        /// </summary>
        private readonly Dictionary<GraphicInfoType, GraphicInfo> graphicInfos;
        /// <summary>
        /// Marks in the order they were placed, each with its X/Y, timestamp, ID in the marks
        /// tracker and the WPF ellipse built for it.
        /// </summary>
        private List<GraphicInfoMark> graphicInfoMarks;
        /// <summary>
        /// Separate from the graphics tracker and created lazily by the first DisplayMarkOnMap
        /// call, bound to the focus map, so marks and telemetry graphics are removed independently.
        /// </summary>
        private IGraphicTracker graphicTrackerMarks;
        /// <summary>
        /// Set when one of the three main display toggles changes; the next update pass re-applies
        /// visibility to every graphic already in the tracker and then clears it.
        /// </summary>
        private bool isEnabledDirty;
        /// <summary>
        /// Set when PlatformSymbol changes; cleared by the update pass only once it handles an
        /// existing platform graphic, so it waits while that graphic has not been added yet.
        /// </summary>
        private bool isPlatformSymbolDirty;
        /// <summary>
        /// Set when FrameCenterSymbol changes; the update pass then swaps the symbol and point size
        /// of the existing frame-centre graphic and clears the flag.
        /// </summary>
        private bool isFrameCenterSymbolDirty;
        /// <summary>
        /// Set when FrameOutlineSymbol changes; the update pass then swaps the symbol of the
        /// existing outline graphic and clears the flag.
        /// </summary>
        private bool isFrameOutlineSymbolDirty;
        /// <summary>
        /// Set when PrimaryColor changes; the next update pass gives each existing graphic a fresh
        /// symbol and resets the flag at its end.
        /// </summary>
        private bool isSymbolColorDirty;
        /// <summary>
        /// Timestamp of the latest metadata packet, null when that packet carried none; stamped
        /// onto marks made through the one-argument DisplayMarkOnMap.
        /// </summary>
        private DateTime? metadataInfoTimestamp = null;
        /// <summary>
        /// Counts metadata packets discarded at start-up; the first two only remove existing
        /// graphics.
        /// </summary>
        private int skipVideoMetadataInfoChangedCounter;
        private VideoItemVM videoItemVM;

        #endregion Private Members

        /// <summary>
        /// Subscribes to the item's metadata producer and builds the default settings. The entries'
        /// IsDisplayEnabled and IsFollowEnabled delegates read the videoGraphicsInfo field each
        /// time they run, so they reflect the current settings object rather than the one present
        /// at construction.
        /// </summary>
        public VideoGraphicsController(VideoItemVM item)
        {
            videoItemVM = item;
            videoItemVM.VideoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged += MetadataProducer_VideoMetadataChanged;
            graphicInfos = new Dictionary<GraphicInfoType, GraphicInfo>();
            graphicInfoMarks = new List<GraphicInfoMark>();
            VideoGraphicsInfo = CreateVideoGraphicsInfo();
            VideoGraphicsInfo.PropertyChanged += VideoGraphicsInfo_PropertyChanged;

            // Point entries get one placeholder vertex because the metadata handler writes index 0
            // of FrameCenter without adding to the list.
            graphicInfos[GraphicInfoType.FrameCenter] = new GraphicInfo
            {
                GeometryType = esriGeometryType.esriGeometryPoint,
                GraphicInfoType = GraphicInfoType.FrameCenter,
                IsDisplayEnabled = () => videoGraphicsInfo.IsFrameCenterEnabled,
                IsFollowEnabled = () => videoGraphicsInfo.IsFrameCenterFollowEnabled
            };
            graphicInfos[GraphicInfoType.FrameCenter].Vertexes.Add(new WKSPointZ());

            // The outline starts empty; the metadata handler replaces its whole vertex list with
            // the four frame corners.
            graphicInfos[GraphicInfoType.FrameOutline] = new GraphicInfo
            {
                GeometryType = esriGeometryType.esriGeometryPolygon,
                GraphicInfoType = GraphicInfoType.FrameOutline,
                IsDisplayEnabled = () => videoGraphicsInfo.IsFrameOutlineEnabled,
                IsFollowEnabled = () => videoGraphicsInfo.IsFrameOutlineFollowEnabled
            };

            graphicInfos[GraphicInfoType.Platform] = new GraphicInfo
            {
                GeometryType = esriGeometryType.esriGeometryPoint,
                GraphicInfoType = GraphicInfoType.Platform,
                IsDisplayEnabled = () => videoGraphicsInfo.IsPlatformPositionEnabled,
                IsFollowEnabled = () => videoGraphicsInfo.IsPlatformPositionFollowEnabled
            };
            graphicInfos[GraphicInfoType.Platform].Vertexes.Add(new WKSPointZ());

            // The trail shares the platform's display toggle, and neither it nor the field of view
            // is ever followed, so follow-based extents leave both out.
            graphicInfos[GraphicInfoType.PlatformTrail] = new GraphicInfo
            {
                GeometryType = esriGeometryType.esriGeometryPolyline,
                GraphicInfoType = GraphicInfoType.PlatformTrail,
                IsDisplayEnabled = () => videoGraphicsInfo.IsPlatformPositionEnabled,
                IsFollowEnabled = () => false
            };

            graphicInfos[GraphicInfoType.FieldOfView] = new GraphicInfo
            {
                GeometryType = esriGeometryType.esriGeometryPolyline,
                GraphicInfoType = GraphicInfoType.FieldOfView,
                IsDisplayEnabled = () => videoGraphicsInfo.IsFieldOfViewEnabled,
                IsFollowEnabled = () => false
            };
        }

        #region Private Methods

        /// <summary>
        /// True when frame centre, frame outline or platform display is on. The zoom methods then
        /// count only displayed graphics; when all three are off, every valid point or outline
        /// entry counts, so zooming still finds vertices while everything is hidden.
        /// </summary>
        private bool CalculateGraphicInfoMustBeVisibleParameter()
        {
            if (VideoGraphicsInfo != null)
            {
                if (VideoGraphicsInfo.IsFrameCenterEnabled || VideoGraphicsInfo.IsFrameOutlineEnabled ||
                    VideoGraphicsInfo.IsPlatformPositionEnabled)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turns an entry's vertices into an ArcObjects geometry. With no vertices it returns null,
        /// which UpdateGraphicInfos treats as nothing to draw. Points use only the first vertex;
        /// polygons and polylines use all of them, the polygon call also passing the item's
        /// frame-outline correction setting.
        /// </summary>
        private IGeometry CreateGeometry(GraphicInfo graphicInfo)
        {
            if (graphicInfo.Vertexes == null || graphicInfo.Vertexes.Count == 0)
            {
                return null;
            }
            IGeometry geometry;
            if (graphicInfo.GeometryType == esriGeometryType.esriGeometryPoint)
            {
                geometry = MetadataInfo2.CreatePointGeometry(graphicInfo.Vertexes[0]);
            }
            else if (graphicInfo.GeometryType == esriGeometryType.esriGeometryPolygon)
            {

                geometry = MetadataInfo2.CreateGeometry<PolygonClass>(graphicInfo.Vertexes.ToArray(), true, videoItemVM.VideoItem.VideoItemInfo.IsFrameOutlineCorrectionEnabled);
            }
            else if (graphicInfo.GeometryType == esriGeometryType.esriGeometryPolyline)
            {
                geometry = MetadataInfo2.CreateGeometry<PolylineClass>(graphicInfo.Vertexes.ToArray(), false, false);
            }
            else
            {
                throw new InvalidOperationException("A geometry cannot be created for the type " +
                                                    Enum.GetName(typeof(GraphicInfoType), graphicInfo.GeometryType));
            }

            // Vertices stay in their source lon/lat; only the built geometry is projected, and
            // only when a map reference has been set.
            if (MapSpatialReference != null)
            {
                geometry.Project(MapSpatialReference);
            }

            return geometry;
        }

        /// <summary>
        /// Default symbols in the primary colour: an arrow marker for points, a solid width-2 line
        /// for polylines, and otherwise a hollow fill outlined by that line. Used for the trail and
        /// whenever a recolour has no configured symbol for the kind.
        /// </summary>
        private ISymbol CreateSymbol(esriGeometryType geometryType)
        {
            var color = videoGraphicsInfo.PrimaryColor.AsIRgbColor();
            ISymbol symbol;
            if (geometryType == esriGeometryType.esriGeometryPoint)
            {
                symbol = (ISymbol)GeneralArcObjectsFunctions.CreateArrowMarkerSymbol(videoGraphicsInfo.PrimaryColor);
            }
            else if (geometryType == esriGeometryType.esriGeometryPolyline)
            {
                symbol = new SimpleLineSymbolClass { Width = 2, Style = esriSimpleLineStyle.esriSLSSolid, Color = (IColor)color };
            }
            else
            {
                var line = new SimpleLineSymbolClass { Width = 2, Style = esriSimpleLineStyle.esriSLSSolid, Color = (IColor)color };
                symbol = new SimpleFillSymbolClass { Outline = line, Style = esriSimpleFillStyle.esriSFSHollow };
            }
            return symbol;
        }

        /// <summary>
        /// Initial settings: master switch IsGraphicsEnabled off, the individual display toggles on
        /// except sensor orientation, per-graphic following off, trail capped at 500 points,
        /// field-of-view lines at 100 percent length, and a primary colour drawn at random from the
        /// GenerateRandomColor table. The three symbols are built in that colour.
        /// </summary>
        private IVideoGraphicsInfo CreateVideoGraphicsInfo()
        {
            var color = GeneralFunctions.GenerateRandomColor[new Random().Next(GeneralFunctions.GenerateRandomColor.Length)];

            IVideoGraphicsInfo videoGraphicsInfo = new VideoGraphicsInfo(videoItemVM.VideoItem.VideoItemInfo.VideoID)
            {
                VideoGraphicsController = this,
                IsFollowEnabled = true,
                IsFrameCenterEnabled = true,
                IsFrameCenterFollowEnabled = false,
                IsFrameOutlineCorrectionEnabled = true,
                IsFrameOutlineEnabled = true,
                IsFrameOutlineFollowEnabled = false,
                IsGraphicsEnabled = false,
                IsPlatformHeadingEnabled = true,
                IsPlatformPositionEnabled = true,
                IsPlatformPositionFollowEnabled = false,
                IsSensorOrientationEnabled = false,
                IsShowTrailEnabled = true,
                IsFieldOfViewEnabled = true,
                FieldOfViewLength = 100,
                FieldOfViewStyle = esriSimpleLineStyle.esriSLSDashDotDot,
                MaxTrailPoints = 500,
                AlwaysUsePrimaryColor = true,
                PrimaryColor = color,
                PlatformSymbolSize = 8,
                PlatformSymbol = (ISymbol)GeneralArcObjectsFunctions.CreateArrowMarkerSymbol(color),
                FrameCenterSymbolSize = 11,
                FrameCenterSymbol = new SimpleMarkerSymbolClass
                {
                    Size = 8,
                    Style = esriSimpleMarkerStyle.esriSMSCross,
                    Color = (IColor)color.AsIRgbColor(),
                    Outline = false,
                    XOffset = 0,
                    YOffset = 0
                },
                FrameOutlineSymbol = new SimpleFillSymbolClass
                {
                    Style = esriSimpleFillStyle.esriSFSHollow,
                    Outline = new SimpleLineSymbol
                    {
                        Width = 2,
                        Style = esriSimpleLineStyle.esriSLSSolid,
                        Color = (IColor)color.AsIRgbColor()
                    },
                    Color = (IColor)new RgbColor { NullColor = true },
                }
            };
            return videoGraphicsInfo;
        }

        /// <summary>
        /// Places a mark stamped with the last metadata timestamp. It draws a size-5 circle in the
        /// primary colour with a white outline on the marks tracker (creating that tracker on first
        /// use) and records the point, tracker ID and an 8 by 8 WPF ellipse for the video overlay.
        /// </summary>
        public void DisplayMarkOnMap(IPoint point)
        {
            if (graphicTrackerMarks == null)
            {
                graphicTrackerMarks = new GraphicTracker();
                graphicTrackerMarks.Initialize(ArcMap.Document.FocusMap);
            }

            var common_symbol = new SimpleMarkerSymbol
                                    {
                                        Size = 5,
                                        Color = (IColor)videoGraphicsInfo.PrimaryColor.AsIRgbColor(),
                                        Style = esriSimpleMarkerStyle.esriSMSCircle,
                                        Outline = true,
                                        OutlineColor = new RgbColor() { Red = 255, Green = 255, Blue = 255 },
                                        OutlineSize = 1
                                    };

            var common_graphicSymbol = graphicTrackerMarks.CreateSymbol((ISymbol)common_symbol, null);
            var common_symbolID = graphicTrackerMarks.Add(point, common_graphicSymbol);

            var circle = new Ellipse
            {
                Height = 8,
                Width = 8,
                StrokeThickness = 1.1,
                Stroke = new SolidColorBrush(System.Windows.Media.Colors.White),
                Fill = new SolidColorBrush(videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.PrimaryColor),
                IsHitTestVisible = false
            };

            // Left and Top are the point's X and Y minus half the ellipse size and a further 1.4;
            // for example X = 100 gives Left = 100 - 4 - 1.4 = 94.6.
            circle.SetValue(Canvas.LeftProperty, point.X - (circle.Width / 2) - 1.4);
            circle.SetValue(Canvas.TopProperty, point.Y - (circle.Height / 2) - 1.4);

            graphicInfoMarks.Add(new GraphicInfoMark()
            {
                X = point.X,
                Y = point.Y,
                ID = common_symbolID,
                UNIX_Time_Stamp = metadataInfoTimestamp,
                Ellipse = circle
            });
        }

        /// <summary>
        /// Same steps as the one-argument overload but with a caller-supplied timestamp;
        /// UpdateMarkColors uses it to recreate marks with the times they were first stamped with.
        /// </summary>
        public void DisplayMarkOnMap(IPoint point, DateTime? unixTimeStamp)
        {
            if (graphicTrackerMarks == null)
            {
                graphicTrackerMarks = new GraphicTracker();
                graphicTrackerMarks.Initialize(ArcMap.Document.FocusMap);
            }

            var common_symbol = new SimpleMarkerSymbol
            {
                Size = 5,
                Color = (IColor)videoGraphicsInfo.PrimaryColor.AsIRgbColor(),
                Style = esriSimpleMarkerStyle.esriSMSCircle,
                Outline = true,
                OutlineColor = new RgbColor() { Red = 255, Green = 255, Blue = 255 },
                OutlineSize = 1
            };

            var common_graphicSymbol = graphicTrackerMarks.CreateSymbol((ISymbol)common_symbol, null);
            var common_symbolID = graphicTrackerMarks.Add(point, common_graphicSymbol);

            var circle = new Ellipse
            {
                Height = 8,
                Width = 8,
                StrokeThickness = 1.1,
                Stroke = new SolidColorBrush(System.Windows.Media.Colors.White),
                Fill = new SolidColorBrush(videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.PrimaryColor),
                IsHitTestVisible = false
            };

            circle.SetValue(Canvas.LeftProperty, point.X - (circle.Width / 2) - 1.4);
            circle.SetValue(Canvas.TopProperty, point.Y - (circle.Height / 2) - 1.4);

            graphicInfoMarks.Add(new GraphicInfoMark()
            {
                X = point.X,
                Y = point.Y,
                ID = common_symbolID,
                UNIX_Time_Stamp = unixTimeStamp,
                Ellipse = circle
            });
        }

        /// <summary>
        /// Forces every entry's geometry to be rebuilt on the next update pass; used when the
        /// tracker or the map spatial reference changes, since cached geometries belong to the old
        /// ones.
        /// </summary>
        private void MarkAllDirty()
        {
            foreach (GraphicInfo graphicInfo in graphicInfos.Values)
            {
                graphicInfo.IsDirty = true;
            }
        }

        /// <summary>
        /// Brings the tracker in line with the entries and runs on the dispatcher via
        /// RefreshGraphics. It returns at once until a tracker is assigned and IsGraphicsEnabled is
        /// on; meanwhile metadata keeps updating the entries, so the first pass after that draws
        /// their latest state.
        /// </summary>
        private void UpdateGraphicInfos()
        {
            if (GraphicTracker == null)
            {
                return;
            }

            if (!videoGraphicsInfo.IsGraphicsEnabled)
            {
                return;
            }

            // Visibility is re-applied only to graphics already in the tracker (Id > -1); new ones
            // get theirs when they are added further down.
            if (isEnabledDirty)
            {
                foreach (var graphicInfo in graphicInfos.Values.Where(gi => gi.Id > -1))
                {
                    graphicTracker.SetVisible(graphicInfo.Id,
                        videoGraphicsInfo.IsGraphicsEnabled && graphicInfo.IsDisplayEnabled());
                }
                isEnabledDirty = false;
            }

            // Only valid entries are processed, so an entry whose last packet lacked its data
            // keeps whatever graphic it had on the map.
            foreach (var kvp in graphicInfos.Where(gi => gi.Value.IsValid))
            {
                var graphicInfo = kvp.Value;
                // An Id below zero means no tracker graphic exists yet, either initially or after
                // a clear or remove set it back to -1.
                var isNew = graphicInfo.Id < 0;

                IGraphicTrackerSymbol graphicTrackerSymbol = null;

                // Tracker symbols are built in advance only for new graphics; existing ones keep
                // theirs unless a dirty flag below replaces it.
                if (isNew)
                {
                    if (kvp.Key == GraphicInfoType.Platform)
                    {
                        graphicTrackerSymbol = GraphicTracker.CreateSymbol(videoGraphicsInfo.PlatformSymbol, null);
                    }
                    else if (kvp.Key == GraphicInfoType.FrameCenter)
                    {
                        graphicTrackerSymbol = GraphicTracker.CreateSymbol(videoGraphicsInfo.FrameCenterSymbol, null);
                    }
                    else if (kvp.Key == GraphicInfoType.FrameOutline)
                    {
                        graphicTrackerSymbol = GraphicTracker.CreateSymbol(videoGraphicsInfo.FrameOutlineSymbol, null);
                    }
                    else if (kvp.Key == GraphicInfoType.PlatformTrail)
                    {
                        graphicTrackerSymbol = GraphicTracker.CreateSymbol(CreateSymbol(esriGeometryType.esriGeometryPolyline), null);
                    }
                    else if (kvp.Key == GraphicInfoType.FieldOfView)
                    {
                        // The field-of-view line takes the configured dash style; width 2 is set
                        // only for the solid style, other styles keep the symbol's default width.
                        var line = new SimpleLineSymbol
                        {
                            Style = VideoGraphicsInfo.FieldOfViewStyle,
                            Color = videoGraphicsInfo.PrimaryColor.AsIRgbColor()
                        };

                        if (VideoGraphicsInfo.FieldOfViewStyle == esriSimpleLineStyle.esriSLSSolid)
                        {
                            line.Width = 2;
                        }

                        graphicTrackerSymbol = GraphicTracker.CreateSymbol((ISymbol)line, null);
                    }
                    else
                    {
                        var symbol = CreateSymbol(graphicInfo.GeometryType);
                        graphicTrackerSymbol = GraphicTracker.CreateSymbol(symbol, null);
                    }
                }


                // Geometry is rebuilt only for new or dirty entries; a clean entry reuses its
                // cached, already projected geometry.
                if (isNew || graphicInfo.IsDirty)
                {
                    graphicInfo.Geometry = CreateGeometry(graphicInfo);
                }


                // A null or empty geometry leaves the entry untouched and still dirty, so it is
                // tried again on the next pass.
                if (graphicInfo.Geometry != null && !graphicInfo.Geometry.IsEmpty)
                {
                    if (isNew && graphicInfo.Geometry != null)
                    {
                        // Add returns the tracker ID. Visibility follows the entry's own toggle
                        // here; the isEnabledDirty block also checks IsGraphicsEnabled, which is
                        // already true by this point.
                        graphicInfo.Id = GraphicTracker.Add(graphicInfo.Geometry, graphicTrackerSymbol);
                        graphicTracker.SetVisible(graphicInfo.Id, graphicInfo.IsDisplayEnabled());
                    }
                    else
                    {
                        // A colour change swaps in the configured symbol for platform, frame
                        // centre and frame outline, and a fresh default symbol from CreateSymbol
                        // for the trail and field of view.
                        if (isSymbolColorDirty)
                        {
                            ISymbol colorSymbol = kvp.Key == GraphicInfoType.Platform ? videoGraphicsInfo.PlatformSymbol
                                : kvp.Key == GraphicInfoType.FrameCenter ? videoGraphicsInfo.FrameCenterSymbol
                                : kvp.Key == GraphicInfoType.FrameOutline ? videoGraphicsInfo.FrameOutlineSymbol
                                : CreateSymbol(graphicInfo.GeometryType);
                            graphicTrackerSymbol = GraphicTracker.CreateSymbol(colorSymbol, null);
                            GraphicTracker.SetSymbol(graphicInfo.Id, graphicTrackerSymbol);
                        }

                        // A platform symbol change recolours the trail from the platform marker's
                        // colour, then applies the new marker and its size to the platform
                        // graphic; resetting the flag here limits this to one pass.
                        if (isPlatformSymbolDirty && kvp.Key == GraphicInfoType.Platform)
                        {
                            var platformHistoryGraphicInfo = graphicInfos[GraphicInfoType.PlatformTrail];

                            if (platformHistoryGraphicInfo.IsDisplayEnabled())
                            {
                                var line = new SimpleLineSymbol()
                                {
                                    Width = 2,
                                    Style = esriSimpleLineStyle.esriSLSSolid,
                                    Color = (IColor)((IMarkerSymbol)videoGraphicsInfo.PlatformSymbol).Color as IRgbColor
                                };

                                if (platformHistoryGraphicInfo.Id > 0)
                                {
                                    graphicTracker.SetSymbol(platformHistoryGraphicInfo.Id, GraphicTracker.CreateSymbol((ISymbol)line, null));
                                }
                            }

                            var gts = graphicTracker.CreateSymbol(videoGraphicsInfo.PlatformSymbol, null);
                            graphicTracker.SetPointSymbolSize(graphicInfo.Id, videoGraphicsInfo.PlatformSymbolSize);
                            graphicTracker.SetSymbol(graphicInfo.Id, gts);

                            isPlatformSymbolDirty = false;
                        }

                        // The field of view is re-symbolised on every pass while it is displayed,
                        // using the platform marker's colour and the current dash style, so a
                        // style change shows up without its own dirty flag.
                        if (kvp.Key == GraphicInfoType.FieldOfView)
                        {
                            var fieldOfViewGraphicInfo = graphicInfos[GraphicInfoType.FieldOfView];

                            if (fieldOfViewGraphicInfo.IsDisplayEnabled())
                            {
                                var line = new SimpleLineSymbol()
                                {
                                    Style = VideoGraphicsInfo.FieldOfViewStyle,
                                    Color = (IColor)((IMarkerSymbol)videoGraphicsInfo.PlatformSymbol).Color as IRgbColor
                                };

                                if (VideoGraphicsInfo.FieldOfViewStyle == esriSimpleLineStyle.esriSLSSolid)
                                {
                                    line.Width = 2;
                                }

                                if (fieldOfViewGraphicInfo.Id > 0)
                                {
                                    graphicTracker.SetSymbol(fieldOfViewGraphicInfo.Id, GraphicTracker.CreateSymbol((ISymbol)line, null));
                                }
                            }
                        }

                        // The outline symbol is swapped only on the pass that handles an existing
                        // outline graphic, then the flag is reset.
                        if (isFrameOutlineSymbolDirty && kvp.Key == GraphicInfoType.FrameOutline)
                        {
                            var gts = graphicTracker.CreateSymbol(videoGraphicsInfo.FrameOutlineSymbol, null);
                            graphicTracker.SetSymbol(graphicInfo.Id, gts);

                            isFrameOutlineSymbolDirty = false;
                        }

                        // The frame-centre symbol and its point size are applied together, then
                        // the flag is reset.
                        if (isFrameCenterSymbolDirty && kvp.Key == GraphicInfoType.FrameCenter)
                        {
                            var gts = graphicTracker.CreateSymbol(videoGraphicsInfo.FrameCenterSymbol, null);
                            graphicTracker.SetPointSymbolSize(graphicInfo.Id, videoGraphicsInfo.FrameCenterSymbolSize);
                            graphicTracker.SetSymbol(graphicInfo.Id, gts);

                            isFrameCenterSymbolDirty = false;
                        }

                        // New geometry is pushed only while the active view is a map rather than a
                        // page layout; an exception from SetGeometry is swallowed and the loop
                        // carries on.
                        if (graphicInfo.IsDirty && ArcMap.Document.ActiveView is IMap)
                        {
                            try
                            {
                                GraphicTracker.SetGeometry(graphicInfo.Id, graphicInfo.Geometry);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // Heading turns the platform marker: orientation mode is set to fixed and the
                    // angle is heading minus 90, so a heading of 90 gives 0 and 0 gives -90. Only
                    // headings from 0 to 360 on a dirty platform entry are applied.
                    if (graphicInfo.GraphicInfoType == GraphicInfoType.Platform && videoGraphicsInfo.IsPlatformHeadingEnabled &&
                         graphicInfo.IsDirty && graphicInfo.Orientation >= 0 && graphicInfo.Orientation <= 360)
                    {
                        graphicTracker.SetOrientationMode(graphicInfo.Id, esriGTOrientation.esriGTOrientationFixed);
                        GraphicTracker.SetPointOrientation(graphicInfo.Id, 0, 0, graphicInfo.Orientation - 90);
                    }

                    // Cleared only after a non-empty geometry was handled, so entries skipped
                    // above stay dirty.
                    graphicInfo.IsDirty = false;
                }
            }
            // Colour changes apply to one pass only; the flag is reset here whether or not each
            // entry was reached.
            isSymbolColorDirty = false;
        }

        /// <summary>
        /// Recolours marks by rebuilding them. Each mark's X, Y and timestamp are first copied into
        /// a list of WGS84 points, because RemoveAllMarks empties the mark list, tracker and video
        /// canvas. Re-adding them afterwards through DisplayMarkOnMap picks up the current primary
        /// colour and gives each mark a new tracker ID.
        /// </summary>
        private void UpdateMarkColors()
        {
            if (graphicInfoMarks != null && graphicInfoMarks.Count > 0)
            {
                List<Tuple<DateTime?, IPoint>> markList = new List<Tuple<DateTime?, IPoint>>();
                IPoint point;
                DateTime? testTimestamp;

                foreach (GraphicInfoMark mark in graphicInfoMarks)
                {
                    point = new PointClass();
                    point.SpatialReference = (ISpatialReference)GeneralArcObjectsFunctions.GetWGS84GeographicCoordinateSystem();
                    point.X = mark.X;
                    point.Y = mark.Y;
                    testTimestamp = null;
                    testTimestamp = mark.UNIX_Time_Stamp;
                    markList.Add(new Tuple<DateTime?, IPoint>(testTimestamp, point));
                }

                RemoveAllMarks();

                foreach (Tuple<DateTime?, IPoint> tuple in markList)
                {
                    DisplayMarkOnMap(tuple.Item2, tuple.Item1);
                }


                // The video overlay was cleared along with the canvas, so intersecting marks are
                // redrawn on the video when marking is on.
                if (videoItemVM.VideoItem.VideoDigitizingController.IsMarkingEnabled)
                {
                    videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
                }
            }
        }

        /// <summary>
        /// Turns each metadata packet into vertex lists and dirty/valid flags on the entries; apart
        /// from the start-up removal it does not touch the tracker, so drawing waits for
        /// RefreshGraphics. Exceptions are logged rather than thrown back to the producer.
        /// </summary>
        private void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            try
            {
                // Reset first so a packet without a timestamp leaves null instead of the previous
                // packet's time.
                metadataInfoTimestamp = null;

                if (e.MetadataInfo2.Timestamp.HasValue)
                {
                    metadataInfoTimestamp = new DateTime?(e.MetadataInfo2.Timestamp.Value);
                }

                // The first two packets after construction are dropped and any existing graphics
                // are removed; processing starts with the third packet.
                if (skipVideoMetadataInfoChangedCounter < 2)
                {
                    skipVideoMetadataInfoChangedCounter++;
                    RemoveAllGraphicInfos();
                    return;
                }

                // Packets arriving while the player is in any state other than playing, paused or
                // restart leave the entries unchanged.
                if (videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.VideoPlayerState != VideoState.Playing
                    && videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.VideoPlayerState != VideoState.Paused
                    && videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.VideoPlayerState != VideoState.Restart)
                {
                    return;
                }

                // Platform Position Point
                var graphicInfo = graphicInfos[GraphicInfoType.Platform];
                // Dirty and valid follow the camera point. Without one, the platform graphic stays
                // where it was, and the trail is neither extended nor cleared.
                var cameraPointIsValid = e.MetadataInfo2.CameraPoint.HasValue;
                graphicInfo.IsDirty = graphicInfo.IsValid = cameraPointIsValid;
                if (cameraPointIsValid)
                {
                    if (graphicInfo.Vertexes.Count == 0)
                    {
                        graphicInfo.Vertexes.Add(e.MetadataInfo2.CameraPoint.Value);
                    }
                    else
                    {
                        graphicInfo.Vertexes[0] = e.MetadataInfo2.CameraPoint.Value;
                    }

                    // Platform orientation
                    object heading = new object();
                    e.MetadataInfo2.TryGetAttribute(MetaDataUID.UID_PLATFORM_HEADING_ANGLE, out heading);

                    if (heading == null)
                    {
                        e.MetadataInfo2.TryGetAttribute(MetaDataUID.UID_PLATFORM_HEADING_ANGLE, out heading);
                    }

                    // The heading is rounded to two decimals, for example 123.456 becomes 123.46;
                    // if the attribute is missing, the previous orientation is kept.
                    if (heading != null)
                    {
                        graphicInfo.Orientation = Math.Round((double)heading, 2);
                    }

                    // Platform PolyLine Trail
                    if (VideoGraphicsInfo.IsShowTrailEnabled && IsSavePlatformTrailMetadataEnabled &&
                        videoItemVM.VideoPlayerWindow.VideoPlaybackControl.VideoRangeSlider.IsClipping == false)
                    {
                        // Reached only while the trail option is on,
                        // IsSavePlatformTrailMetadataEnabled is set and the range slider is not
                        // clipping; otherwise the branch below empties the trail.
                        graphicInfo = graphicInfos[GraphicInfoType.PlatformTrail];

                        // Worked example: with the cap lowered to 100 while holding 500 points,
                        // 400 of the oldest are removed and the new point is appended, giving 101.
                        // At exactly the cap, the oldest point is dropped and the new one added,
                        // so the count stays at the cap.
                        if (graphicInfo.Vertexes.Count > videoGraphicsInfo.MaxTrailPoints)
                        {
                            // A cap of 1 is raised to 2 in this trim.
                            var minCount = videoGraphicsInfo.MaxTrailPoints == 1 ? 2 : videoGraphicsInfo.MaxTrailPoints;
                            graphicInfo.Vertexes.RemoveRange(0, graphicInfo.Vertexes.Count - minCount);
                        }
                        else if (graphicInfo.Vertexes.Count == videoGraphicsInfo.MaxTrailPoints)
                        {
                            graphicInfo.Vertexes.RemoveAt(0);
                        }

                        graphicInfo.Vertexes.Add(e.MetadataInfo2.CameraPoint.Value);

                        // A polyline needs two points, so the trail becomes valid, and is drawn,
                        // only from its second point on.
                        var polylineValid = graphicInfo.Vertexes.Count > 1;
                        graphicInfo.IsDirty = graphicInfo.IsValid = polylineValid;
                    }
                    else
                    {
                        // An emptied trail is marked invalid, so the update pass skips it; any
                        // existing tracker graphic for it is not removed here.
                        graphicInfo = graphicInfos[GraphicInfoType.PlatformTrail];
                        graphicInfo.Vertexes.Clear();
                        var polylineValid = graphicInfo.Vertexes.Count > 1;
                        graphicInfo.IsDirty = graphicInfo.IsValid = polylineValid;
                    }
                }

                // FrameCenter Point
                graphicInfo = graphicInfos[GraphicInfoType.FrameCenter];
                // Frame centre writes index 0 directly and relies on the placeholder vertex added
                // in the constructor.
                graphicInfo.IsDirty = graphicInfo.IsValid = e.MetadataInfo2.FrameCenterPoint.HasValue;
                if (graphicInfo.IsDirty)
                {
                    graphicInfo.Vertexes[0] = e.MetadataInfo2.FrameCenterPoint.Value;
                }

                // FrameOutline Polygon 
                graphicInfo = graphicInfos[GraphicInfoType.FrameOutline];
                // The outline is valid only with exactly four corners; any other count clears the
                // vertices and marks the entry invalid.
                var frameOutlineValid = e.MetadataInfo2.FrameCorners != null &&
                                        e.MetadataInfo2.FrameCorners.Length == 4;
                graphicInfo.IsDirty = graphicInfo.IsValid = frameOutlineValid;
                if (frameOutlineValid)
                {
                    if (graphicInfo.Vertexes.Count > 0)
                    {
                        graphicInfo.Vertexes.Clear();
                    }

                    // Assign frame points
                    graphicInfo.Vertexes = new List<WKSPointZ>(e.MetadataInfo2.FrameCorners);
                }
                else
                {
                    graphicInfo.Vertexes.Clear();
                }

                // FieldOfView PolyLine
                graphicInfo = graphicInfos[GraphicInfoType.FieldOfView];
                // The wedge runs from the camera point to frame corners 2 and 3, each moved along
                // its ray by FieldOfViewLength percent: p = origin + r·(corner − origin). With
                // origin (0,0), corner (10,4) and length 50, r is 0.5 and the end point is (5,2);
                // a length of 100 keeps the corner.
                if (videoGraphicsInfo.IsFieldOfViewEnabled && frameOutlineValid)
                {
                    var radiusRatio = videoGraphicsInfo.FieldOfViewLength / 100.0;

                    graphicInfo.Vertexes.Clear();
                    var frameRightCorner = new WKSPointZ();
                    var origin = new WKSPointZ();
                    var frameLeftCorner = new WKSPointZ();

                    // Get the two corners of the frame (sensor right and left view)
                    frameRightCorner = e.MetadataInfo2.FrameCorners[2];
                    frameLeftCorner = e.MetadataInfo2.FrameCorners[3];

                    // Without a camera point the origin stays the default WKSPointZ, with all
                    // coordinates zero.
                    if (e.MetadataInfo2.CameraPoint.HasValue)
                    {
                        origin = e.MetadataInfo2.CameraPoint.Value;
                    }

                    // Modify the lines (corners) of the frame based on the radius
                    frameRightCorner.X = (origin.X) + radiusRatio * (frameRightCorner.X - origin.X);
                    frameRightCorner.Y = (origin.Y) + radiusRatio * (frameRightCorner.Y - origin.Y);

                    frameLeftCorner.X = (origin.X) + radiusRatio * (frameLeftCorner.X - origin.X);
                    frameLeftCorner.Y = (origin.Y) + radiusRatio * (frameLeftCorner.Y - origin.Y);

                    // Set the new Vertexes for the FieldOfView
                    graphicInfo.Vertexes.Add(frameRightCorner);
                    // Vertex order right corner, origin, left corner gives an open V-shaped
                    // polyline.
                    graphicInfo.Vertexes.Add(origin);
                    graphicInfo.Vertexes.Add(frameLeftCorner);

                    graphicInfo.IsDirty = graphicInfo.IsValid = true;
                }
                else
                {
                    // With field of view switched off or no valid outline, the vertices are
                    // cleared and the entry is marked invalid.
                    graphicInfo = graphicInfos[GraphicInfoType.FieldOfView];
                    graphicInfo.Vertexes.Clear();
                    graphicInfo.IsDirty = graphicInfo.IsValid = graphicInfo.Vertexes.Count > 1;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Turns settings changes into dirty flags that the next update pass consumes; only
        /// PrimaryColor acts at once, recolouring symbols and marks through UpdateSymbolColors.
        /// Property names are matched as literal strings, so they must match the names raised by
        /// the settings object.
        /// </summary>
        private void VideoGraphicsInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case "IsPlatformPositionEnabled":
                        isEnabledDirty = true;
                        break;

                    case "PlatformSymbol":
                        isPlatformSymbolDirty = true;
                        break;

                    case "IsFrameCenterEnabled":
                        isEnabledDirty = true;
                        break;

                    case "FrameCenterSymbol":
                        isFrameCenterSymbolDirty = true;
                        break;

                    case "IsFrameOutlineEnabled":
                        isEnabledDirty = true;
                        break;

                    case "FrameOutlineSymbol":
                        isFrameOutlineSymbolDirty = true;
                        break;

                    case "PrimaryColor":
                        isSymbolColorDirty = true;
                        UpdateSymbolColors();
                        break;
                }

                // If one of the IsDisplayEnabled properties is set to true and there are no graphics, set IsGraphicsEnabled to true so we can refresh the graphics
                if (e.PropertyName == "IsPlatformPositionEnabled" &&
                    VideoGraphicsInfo.IsPlatformPositionEnabled && !VideoGraphicsInfo.IsGraphicsEnabled)
                {
                    // Turning on platform, frame centre or frame outline while the master switch
                    // is off also switches it on, because UpdateGraphicInfos returns early while
                    // IsGraphicsEnabled is false.
                    VideoGraphicsInfo.IsGraphicsEnabled = true;
                }

                if (e.PropertyName == "IsFrameCenterEnabled" &&
                    VideoGraphicsInfo.IsFrameCenterEnabled && !VideoGraphicsInfo.IsGraphicsEnabled)
                {
                    VideoGraphicsInfo.IsGraphicsEnabled = true;
                }

                if (e.PropertyName == "IsFrameOutlineEnabled" &&
                    VideoGraphicsInfo.IsFrameOutlineEnabled && !VideoGraphicsInfo.IsGraphicsEnabled)
                {
                    VideoGraphicsInfo.IsGraphicsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        #endregion Private Methods

        #region Public Properties

        /// <summary>
        /// Tracker that draws the telemetry graphics, set from outside. Assigning a different
        /// instance marks all entries dirty so their geometry is rebuilt; assigning the same one
        /// again does nothing.
        /// </summary>
        public IGraphicTracker GraphicTracker
        {
            get
            {
                return graphicTracker;
            }
            set
            {
                IGraphicTracker oldValue = graphicTracker;
                if (oldValue != value)
                {
                    graphicTracker = value;
                    MarkAllDirty();
                }
            }
        }

        /// <summary>
        /// Returns the live list held by this controller; SaveMarksToFeatureClass iterates it.
        /// </summary>
        public List<GraphicInfoMark> GraphicInfoMarks
        {
            get
            {
                return graphicInfoMarks;
            }
        }

        /// <summary>
        /// A new reference marks everything dirty and queues a refresh, so graphics are rebuilt and
        /// reprojected. The comparison is by reference, so an equivalent but distinct object still
        /// triggers a rebuild.
        /// </summary>
        public ISpatialReference MapSpatialReference
        {
            get
            {
                return mapSpatialReference;
            }
            set
            {
                ISpatialReference oldValue = mapSpatialReference;
                if (oldValue != value)
                {
                    mapSpatialReference = value;
                    MarkAllDirty();
                    RefreshGraphics();
                }
            }
        }

        /// <summary>
        /// Raises a change notification on replacement; the entries' delegates read through the
        /// field and so follow the new object.
        /// </summary>
        public IVideoGraphicsInfo VideoGraphicsInfo
        {
            get
            {
                return videoGraphicsInfo;
            }
            set
            {
                IVideoGraphicsInfo oldValue = videoGraphicsInfo;
                if (oldValue != value)
                {
                    videoGraphicsInfo = value;
                    OnPropertyChanged("VideoGraphicsInfo", oldValue, value);
                }
            }
        }

        /// <summary>
        /// True while a visibility or colour change is waiting or any entry is dirty; callers can
        /// check it before queuing RefreshGraphics.
        /// </summary>
        public bool IsRefreshPending
        {
            get
            {
                if (!isEnabledDirty && !isSymbolColorDirty)
                {
                    return graphicInfos.Any(gi => gi.Value.IsDirty);
                }

                return true;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Bounding envelope of the filtered vertices from GetGraphicVertexes, or null when no
        /// vertex passes the filters.
        /// </summary>
        public IEnvelope CalculateVisibleExtent(bool mustBeVisible = true, bool mustBeFollowed = false)
        {
            var vertexes = GetGraphicVertexes(mustBeVisible, mustBeFollowed).ToArray();

            if (vertexes == null || vertexes.Length == 0)
            {
                return null;
            }

            IEnvelope envelope = null;
            if (vertexes.Length > 0)
            {
                envelope = new EnvelopeClass();
                ((IEnvelopeGEN)envelope).DefineFromWKSPoints(ref vertexes);
            }
            return envelope;
        }

        /// <summary>
        /// Removes the drawn trail, empties its vertices and geometry, and resets its Id to -1 with
        /// valid and dirty set. Until two new points arrive, CreateGeometry returns null, so
        /// nothing is drawn. Without a tracker only the Id is reset, because there is nothing to
        /// remove.
        /// </summary>
        public void ClearGraphicInfoPlatformTrail()
        {
            if (graphicTracker != null)
            {
                foreach (var graphicInfo in graphicInfos.Values.Where(gi => gi.Id > -1).Where(gi => gi.GraphicInfoType == GraphicInfoType.PlatformTrail))
                {
                    graphicTracker.Remove(graphicInfo.Id);
                    graphicInfo.Id = -1;
                    graphicInfo.Vertexes.Clear();
                    graphicInfo.Geometry = null;
                    graphicInfo.IsDirty = graphicInfo.IsValid = true;
                }
            }
            //even if GraphicTracker is null, we want to clear platform history grapicinfos
            else
            {
                foreach (var graphicInfo in graphicInfos.Values.Where(gi => gi.Id > -1).Where(gi => gi.GraphicInfoType == GraphicInfoType.PlatformTrail))
                {
                    graphicInfo.Id = -1;
                }
            }
        }

        /// <summary>
        /// Same reset as for the trail, applied to the field-of-view entry; the next packet with a
        /// valid outline refills it.
        /// </summary>
        public void ClearGraphicInfoFieldOfView()
        {
            if (graphicTracker != null)
            {
                foreach (var graphicInfo in graphicInfos.Values.Where(gi => gi.Id > -1).Where(gi => gi.GraphicInfoType == GraphicInfoType.FieldOfView))
                {
                    graphicTracker.Remove(graphicInfo.Id);
                    graphicInfo.Id = -1;
                    graphicInfo.Vertexes.Clear();
                    graphicInfo.Geometry = null;
                    graphicInfo.IsDirty = graphicInfo.IsValid = true;
                }
            }
            //even if GraphicTracker is null, we want to clear field of view grapicinfos
            else
            {
                foreach (var graphicInfo in graphicInfos.Values.Where(gi => gi.Id > -1).Where(gi => gi.GraphicInfoType == GraphicInfoType.FieldOfView))
                {
                    graphicInfo.Id = -1;
                }
            }
        }

        /// <summary>
        /// Switches following off for the three graphics that can follow; trail and field of view
        /// never follow.
        /// </summary>
        public void DisableFollow()
        {
            if (VideoGraphicsInfo != null)
            {
                VideoGraphicsInfo.IsFrameCenterFollowEnabled = false;
                VideoGraphicsInfo.IsFrameOutlineFollowEnabled = false;
                VideoGraphicsInfo.IsPlatformPositionFollowEnabled = false;
            }
        }

        /// <summary>
        /// Switches following on for frame centre, frame outline and platform.
        /// </summary>
        public void EnableFollow()
        {
            if (VideoGraphicsInfo != null)
            {
                VideoGraphicsInfo.IsFrameCenterFollowEnabled = true;
                VideoGraphicsInfo.IsFrameOutlineFollowEnabled = true;
                VideoGraphicsInfo.IsPlatformPositionFollowEnabled = true;
            }
        }

        /// <summary>
        /// Toggles the tool that shows a map point on the video. If it is already the current tool,
        /// ArcMap's select tool is restored and any WPF cursor override is cleared; otherwise the
        /// tool is found by its UID in the command bars and made current. If a lookup finds
        /// nothing, the current tool stays.
        /// </summary>
        public void EnabledDisplayMapPointOnVideoTool()
        {
            try
            {
                var id = new UIDClass { Value = "ESRI_ArcGIS_Video_DisplayMapPointOnVideoTool" };

                if (ArcMap.Application.CurrentTool != null && ((IUID)ArcMap.Application.CurrentTool.ID).Compare(id))
                {
                    var testUID = new UIDClass();
                    testUID.Value = @"esriArcMapUI.SelectTool";

                    var selectTool = ArcMap.Application.Document.CommandBars.Find(testUID, false, false);
                    if (selectTool != null)
                    {
                        ArcMap.Application.CurrentTool = selectTool;
                        Mouse.OverrideCursor = null;
                    }
                }
                else
                {
                    var toolItem = ArcMap.Application.Document.CommandBars.Find(id, false, false);
                    if (toolItem != null)
                    {
                        ArcMap.Application.CurrentTool = toolItem;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Fits the active view around lon/lat points. The envelope is scaled about its centre by
        /// the given factors. When it has zero width or height, as with a single point, the current
        /// extent is recentred on the first point instead, keeping the scale, after projecting that
        /// point into the view's reference when it differs.
        /// </summary>
        private void ExpandActiveViewAroundPoints(double xRatio, double yRatio, IEnumerable<WKSPoint> points)
        {
            if (points == null || points.Count() == 0)
            {
                return;
            }

            IEnvelope env = GeneralArcObjectsFunctions.CalculateVisibleExtent(points);

            if (env.IsEmpty)
            {
                return;
            }

            if (env != null)
            {
                env.SpatialReference = wgs1984SpatialReference;
                env.Expand(xRatio, yRatio, true);

                if (env.Height == 0 || env.Width == 0)
                {
                    var point = new PointClass
                                    {
                                        X = points.First().X,
                                        Y = points.First().Y,
                                        SpatialReference = wgs1984SpatialReference
                                    };

                    if (ArcMap.Document.ActiveView.Extent.SpatialReference != wgs1984SpatialReference)
                    {
                        point.Project(ArcMap.Document.ActiveView.Extent.SpatialReference);
                    }

                    IEnvelope tempEnv = ArcMap.Document.ActiveView.Extent;
                    tempEnv.CenterAt(point);

                    ArcMap.Document.ActiveView.Extent = tempEnv;
                }
                else
                {
                    ArcMap.Document.ActiveView.Extent = env;
                }

                ArcMap.Document.ActiveView.Refresh();
            }
        }

        /// <summary>
        /// Collects the vertices of the valid point and outline entries (trail and field of view
        /// are left out), optionally keeping only displayed or followed ones. It drops points
        /// outside ±180 longitude and ±90 latitude; a corner at X = 200 is discarded while the
        /// other corners stay. ToArray snapshots the result.
        /// </summary>
        public IEnumerable<WKSPoint> GetGraphicVertexes(bool mustBeVisible, bool mustBeFollowed)
        {
            var graphicInfos1 = graphicInfos.Values.Where(gi => gi.IsValid);

            // special case for omitted FieldOfView and PlatformPositionHistory (polyline)
            graphicInfos1 = graphicInfos1.Where(gi =>
                                                    gi.GraphicInfoType != GraphicInfoType.PlatformTrail &&
                                                    gi.GraphicInfoType != GraphicInfoType.FieldOfView);

            if (mustBeVisible)
            {
                graphicInfos1 = graphicInfos1.Where(gi => gi.IsDisplayEnabled());
            }

            if (mustBeFollowed)
            {
                graphicInfos1 = graphicInfos1.Where(gi => gi.IsFollowEnabled());
            }
            return graphicInfos1
                .SelectMany(s => s.Vertexes).Select(pz => new WKSPoint
                {
                    X = pz.X,
                    Y = pz.Y
                }).Where(wksPoint => wksPoint.X <= 180 && wksPoint.X >= -180 && wksPoint.Y <= 90 && wksPoint.Y >= -90).ToArray();
        }

        /// <summary>
        /// Same as the overload above, further restricted to the requested types. FieldOfView and
        /// PlatformTrail are removed from the list passed in, so the caller's own list loses them.
        /// </summary>
        public IEnumerable<WKSPoint> GetGraphicVertexes(bool mustBeVisible, bool mustBeFollowed, List<GraphicInfoType> graphicInfoTypes = null)
        {
            var inputGraphicInfoTypes = new List<GraphicInfoType>();

            if (graphicInfoTypes != null && graphicInfoTypes.Count >= 0)
            {
                inputGraphicInfoTypes = graphicInfoTypes;

                if (graphicInfoTypes.Contains(GraphicInfoType.FieldOfView))
                {
                    inputGraphicInfoTypes.Remove(GraphicInfoType.FieldOfView);
                }
                if (graphicInfoTypes.Contains(GraphicInfoType.PlatformTrail))
                {
                    inputGraphicInfoTypes.Remove(GraphicInfoType.PlatformTrail);
                }
            }
            else
            {
                // Without a list, the candidate types come from the GraphicInfoType enum values;
                // the filter below still leaves out trail and field of view.
                foreach (GraphicInfoType graphicInfoType in Enum.GetValues(typeof(GraphicInfoType)))
                {
                    if (graphicInfoType != GraphicInfoType.FieldOfView || graphicInfoType != GraphicInfoType.PlatformTrail)
                    {
                        inputGraphicInfoTypes.Add(graphicInfoType);
                    }
                }
            }

            var graphicInfos1 = graphicInfos.Values.Where(gi => gi.IsValid);

            // special case for omitted FieldOfView and PlatformPositionHistory (polyline)
            graphicInfos1 = graphicInfos1.Where(gi =>
                                                    gi.GraphicInfoType != GraphicInfoType.PlatformTrail &&
                                                    gi.GraphicInfoType != GraphicInfoType.FieldOfView)
                                                    .Where(gi => inputGraphicInfoTypes.Contains(gi.GraphicInfoType));


            if (mustBeVisible)
            {
                graphicInfos1 = graphicInfos1.Where(gi => gi.IsDisplayEnabled());
            }

            if (mustBeFollowed)
            {
                graphicInfos1 = graphicInfos1.Where(gi => gi.IsFollowEnabled());
            }
            return graphicInfos1
                .SelectMany(s => s.Vertexes).Select(pz => new WKSPoint
                {
                    X = pz.X,
                    Y = pz.Y
                }).Where(wksPoint => wksPoint.X <= 180 && wksPoint.X >= -180 && wksPoint.Y <= 90 && wksPoint.Y >= -90).ToArray();
        }

        /// <summary>
        /// Turns off the four display toggles and the master switch, removes the tracker graphics
        /// and clears the digitizing controller's graphics. Removed entries have Id -1, so showing
        /// again adds them afresh.
        /// </summary>
        public void HideGraphics()
        {
            VideoGraphicsInfo.IsFieldOfViewEnabled = false;
            VideoGraphicsInfo.IsFrameCenterEnabled = false;
            VideoGraphicsInfo.IsFrameOutlineEnabled = false;
            VideoGraphicsInfo.IsPlatformPositionEnabled = false;
            VideoGraphicsInfo.IsGraphicsEnabled = false;
            RemoveAllGraphicInfos();

            if (videoItemVM.VideoItem.VideoDigitizingController != null)
            {
                videoItemVM.VideoItem.VideoDigitizingController.ClearAllGraphics();
            }
        }

        /// <summary>
        /// Turns the toggles and master switch back on; graphics reappear on the next
        /// RefreshGraphics pass, when entries with Id -1 are added again.
        /// </summary>
        public void ShowGraphics()
        {
            VideoGraphicsInfo.IsFieldOfViewEnabled = true;
            VideoGraphicsInfo.IsFrameCenterEnabled = true;
            VideoGraphicsInfo.IsFrameOutlineEnabled = true;
            VideoGraphicsInfo.IsPlatformPositionEnabled = true;
            VideoGraphicsInfo.IsGraphicsEnabled = true;
        }

        /// <summary>
        /// Queues UpdateGraphicInfos on the application dispatcher and returns immediately, so it
        /// can be called from any thread; each call queues one pass.
        /// </summary>
        public void RefreshGraphics()
        {
            Action d = UpdateGraphicInfos;
            Application.Current.Dispatcher.BeginInvoke(d);
        }

        /// <summary>
        /// Removes each drawn entry from the tracker and resets its Id to -1 so the next pass adds
        /// it again; trail and field of view also lose their vertices and geometry. With no
        /// tracker, only the Ids are reset.
        /// </summary>
        public void RemoveAllGraphicInfos()
        {
            if (graphicTracker != null)
            {
                foreach (GraphicInfo graphicInfo in graphicInfos.Values.Where(gi => gi.Id > -1))
                {
                    try
                    {
                        // Removal is skipped when the tracker already holds nothing.
                        if (graphicTracker.Count > 0)
                        {
                            graphicTracker.Remove(graphicInfo.Id);
                        }
                    }
                    catch (ArgumentException)
                    {
                        // If the tracker rejects an Id with ArgumentException, every graphic in
                        // that tracker is removed instead.
                        graphicTracker.RemoveAll();
                    }

                    graphicInfo.Id = -1;

                    if (graphicInfo.GraphicInfoType == GraphicInfoType.PlatformTrail)
                    {
                        graphicInfo.Vertexes.Clear();
                        graphicInfo.Geometry = null;
                        graphicInfo.IsDirty = graphicInfo.IsValid = true;
                    }

                    graphicInfo.Id = -1;
                    if (graphicInfo.GraphicInfoType == GraphicInfoType.FieldOfView)
                    {
                        graphicInfo.Vertexes.Clear();
                        graphicInfo.Geometry = null;
                        graphicInfo.IsDirty = graphicInfo.IsValid = true;
                    }
                }
            }
            else
            {
                foreach (GraphicInfo graphicInfo in graphicInfos.Values.Where(gi => gi.Id > -1))
                {
                    graphicInfo.Id = -1;
                }
            }
        }

        /// <summary>
        /// Clears marks from the marks tracker, the list and the video marking canvas; the canvas
        /// is cleared only when the list held entries.
        /// </summary>
        public void RemoveAllMarks()
        {
            if (graphicTrackerMarks != null)
            {
                graphicTrackerMarks.RemoveAll();
            }

            if (graphicInfoMarks != null)
            {
                if (graphicInfoMarks.Count > 0)
                {
                    graphicInfoMarks.Clear();
                    videoItemVM.VideoPlayerWindow.VideoFrameControl.MarkingCanvas.Children.Clear();
                }
            }
        }

        /// <summary>
        /// Asks for a target through a save dialog filtered to feature classes. It opens the
        /// existing class when replacing, or creates a point class with OBJECTID and SHAPE. It then
        /// adds attribute fields if allowed, inserts one feature per mark in a single edit
        /// operation, adds a layer unless one of that name exists, and removes all marks. Replacing
        /// appends to the existing class.
        /// </summary>
        public void SaveMarksToFeatureClass()
        {
            //
            // get output feature class name
            //

            List<IGxObjectFilter> objectFilterList = new List<IGxObjectFilter>();
            objectFilterList.Add(new GxFilterFeatureClassesClass());

            IGxDialog gxDialog = GeneralArcObjectsFunctions.GetGxDialog(title: "Save Marks",
                                                                               rememberLocation: false,
                                                                               allowMultiSelect: false,
                                                                               gxObjectFilterCollectionList: objectFilterList);


            if (gxDialog.DoModalSave(ArcMap.Application.hWnd))
            {
                IGxObject finalLocation = gxDialog.FinalLocation;

                if (finalLocation != null && finalLocation.IsValid)
                {
                    IWorkspaceEdit2 workspaceEdit = null;
                    IFeatureCursor featureCursor = null;
                    IFeatureClass featureClass = null;
                    
                    try
                    {
                        // The path is the chosen folder's full name plus the typed name; a null
                        // result stops the save with a message asking for a file geodatabase.
                        IFeatureClassName featureClassName = GeneralArcObjectsFunctions.CreateFeatureClassNameFromPath(finalLocation.FullName + @"\" + gxDialog.Name);

                        if (featureClassName == null)
                        {
                            MessageBox.Show("Marks must be saved as a feature class in a file geodatabase.", "Save Marks", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return;
                        }

                        if (gxDialog.ReplacingObject)
                        {
                            IWorkspace workspace = (IWorkspace)((IName)(featureClassName as IDatasetName).WorkspaceName).Open();
                            IFeatureWorkspace featureWorkspace = (IFeatureWorkspace)workspace;

                            featureClass = featureWorkspace.OpenFeatureClass(gxDialog.Name);
                        }
                        else
                        {
                            IWorkspace workspace = (IWorkspace)((IName)(featureClassName as IDatasetName).WorkspaceName).Open();
                            IFeatureWorkspace featureWorkspace = (IFeatureWorkspace)workspace;

                            FieldsClass fields = new FieldsClass();
                            fields.AddField(GeneralArcObjectsFunctions.CreateOIDField("OBJECTID"));
                            fields.AddField(GeneralArcObjectsFunctions.CreateShapeField("SHAPE", esriGeometryType.esriGeometryPoint));

                            featureClass = featureWorkspace.CreateFeatureClass(gxDialog.Name, fields, null, null, esriFeatureType.esriFTSimple, "SHAPE", string.Empty);
                        }

                        if (featureClass != null)
                        {
                            // FindField returns -1 for an absent field, and an index of -1 makes
                            // the loop skip that attribute; the index named shapeIndex is that of
                            // the Video_Source field.
                            int shapeIndex = featureClass.FindField("Video_Source");
                            int uTimeIndex = featureClass.FindField("Unix_Time_Stamp");
                            int uTimeEsriIndex = featureClass.FindField("UNIX_Time_Stamp_Esri");


                            // Missing fields are added only when
                            // IsAddDefaultDataWhenDigitizingEnabled is set, and the index is read
                            // again after AddField.
                            if(uTimeEsriIndex == -1 && this.videoItemVM.VideoItem.VideoItemInfo.IsAddDefaultDataWhenDigitizingEnabled)
                            {
                                FieldClass field = new FieldClass();
                                field.Name = "UNIX_Time_Stamp_Esri";
                                field.AliasName = "UNIX_Time_Stamp_Esri";
                                field.Type = esriFieldType.esriFieldTypeDate;
                                featureClass.AddField(field);

                                uTimeEsriIndex = featureClass.FindField("UNIX_Time_Stamp_Esri");
                            }


                            if (uTimeIndex == -1 && this.videoItemVM.VideoItem.VideoItemInfo.IsAddDefaultDataWhenDigitizingEnabled)
                            {
                                FieldClass field = new FieldClass();
                                field.Name = "Unix_Time_Stamp";
                                field.AliasName = "Unix_Time_Stamp";
                                field.Type = esriFieldType.esriFieldTypeString;
                                field.Length = 4096;
                                featureClass.AddField(field);

                                uTimeIndex = featureClass.FindField("Unix_Time_Stamp");
                            }

                            if (shapeIndex == -1 && this.videoItemVM.VideoItem.VideoItemInfo.IsAddDefaultDataWhenDigitizingEnabled)
                            {
                                FieldClass field = new FieldClass();
                                field.Name = "Video_Source";
                                field.AliasName = "Video_Source";
                                field.Type = esriFieldType.esriFieldTypeString;
                                field.Length = 4096;
                                featureClass.AddField(field);

                                shapeIndex = featureClass.FindField("Video_Source");
                            }

                            // Edit session without undo/redo, with one operation around all
                            // inserts; if anything throws before StopEditing(true), the finally
                            // block aborts and discards it.
                            workspaceEdit = ((IDataset)featureClass).Workspace as IWorkspaceEdit2;

                            workspaceEdit.StartEditing(false);
                            workspaceEdit.StartEditOperation();

                            using (ComReleaser comReleaser = new ComReleaser())
                            {
                                // Buffered insert cursor: rows are written on Flush, and
                                // ComReleaser releases the cursor when the using block ends.
                                featureCursor = featureClass.Insert(true);
                                comReleaser.ManageLifetime(featureCursor);
                                

                                // One buffer is reused for every mark and each iteration
                                // overwrites it, so an attribute not set for a mark, such as a
                                // missing timestamp, keeps the previous mark's value.
                                IFeatureBuffer featureBuffer = featureClass.CreateFeatureBuffer();


                                foreach (var graphicInfoMark in GraphicInfoMarks)
                                {
                                    IPoint mapPoint = new PointClass();
                                    mapPoint.SpatialReference = GeneralArcObjectsFunctions.GetWGS84GeographicCoordinateSystem();
                                    mapPoint.X = graphicInfoMark.X;
                                    mapPoint.Y = graphicInfoMark.Y;

                                    featureBuffer.Shape = mapPoint;

                                    if (shapeIndex != -1)
                                    {
                                        // Each row gets the video item's formatted source URI.
                                        featureBuffer.Value[shapeIndex] = videoItemVM.VideoItem.VideoItemInfo.FormattedSourceUri;
                                    }

                                    if (uTimeIndex != -1 && graphicInfoMark.UNIX_Time_Stamp.HasValue)
                                    {
                                        // MMM writes the abbreviated month name of the current
                                        // culture, H a 24-hour hour without padding and fff
                                        // milliseconds.
                                        featureBuffer.Value[uTimeIndex] = graphicInfoMark.UNIX_Time_Stamp.Value.ToString("MMM. dd, yyyy. H:mm:ss.fff");
                                    }

                                    if (uTimeEsriIndex != -1)
                                    {
                                        if (graphicInfoMark.UNIX_Time_Stamp != null)
                                        {
                                            if (graphicInfoMark.UNIX_Time_Stamp.HasValue)
                                            {
                                                int esriTimeFieldIndex = featureClass.Fields.FindField("UNIX_Time_Stamp_Esri");

                                                if (esriTimeFieldIndex != -1)
                                                {
                                                    // The date is written only if the field's CheckValue
                                                    // accepts it.
                                                    if (featureClass.Fields.Field[esriTimeFieldIndex].CheckValue(graphicInfoMark.UNIX_Time_Stamp))
                                                    {
                                                        featureBuffer.Value[uTimeEsriIndex] = graphicInfoMark.UNIX_Time_Stamp;
                                                    }
                                                }
                                            }
                                            
                                        }
                                    }

                                    featureCursor.InsertFeature(featureBuffer);
                                }

                                featureCursor.Flush();
                            }

                            // Ends the operation and saves the edits; only after this is the layer
                            // created.
                            workspaceEdit.StopEditOperation();
                            workspaceEdit.StopEditing(true);

                            IFeatureLayer featureLayer = new FeatureLayerClass();
                            featureLayer.Name = gxDialog.Name;
                            featureLayer.FeatureClass = featureClass;

                            IMxDocument document = ArcMap.Document;
                            bool exists = false;

                            // Names are checked across all layers, including those nested in group
                            // layers; a matching name stops the layer from being added, even if it
                            // shows a different class.
                            if (document.FocusMap.Layers != null)
                            {
                                ILayer layer = null;
                                IEnumLayer layers = document.FocusMap.Layers[null, true];
                                layers.Reset();

                                while ((layer = layers.Next()) != null)
                                {
                                    if (layer.Name == featureLayer.Name)
                                    {
                                        exists = true;
                                        break;
                                    }
                                }
                                if (exists == false)
                                {
                                    ArcMap.Document.ActiveView.FocusMap.AddLayer(featureLayer);
                                }
                            }
                        }
                        //Remove marks and markers

                        RemoveAllMarks();
                        
                        // Marks were just removed; when feature scanning is on, the digitizing
                        // controller redraws the map geometry that intersects the video.
                        if (videoItemVM.VideoItem.VideoDigitizingController.IsFeatureScanEnabled)
                        {
                            videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
                        }
                        

                    }
                    catch (COMException ex)
                    {
                        // COM failures are logged; the edit session is rolled back in finally.
                        log.Error(ex.Message, ex);
                        featureCursor = null;
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message, ex);
                    }
                    finally
                    {
                        // Also runs after success, when StopEditing(true) has already closed the
                        // session, so both checks find nothing to undo.
                        if (workspaceEdit != null)
                        {
                            if (workspaceEdit.IsInEditOperation)
                            {
                                workspaceEdit.AbortEditOperation();
                            }

                            if (workspaceEdit.IsBeingEdited())
                            {
                                workspaceEdit.StopEditing(false);
                            }
                            workspaceEdit = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This attribute lets the AccessViolationException catch below receive that exception,
        /// which .NET Framework otherwise passes by managed handlers.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void UpdateSymbolColors()
        {
            try
            {
                // Copies only R, G and B of the WPF primary colour into an ArcObjects colour;
                // alpha is not carried over.
                var color = new RgbColor
                {
                    Red = videoGraphicsInfo.PrimaryColor.R,
                    Green = videoGraphicsInfo.PrimaryColor.G,
                    Blue = videoGraphicsInfo.PrimaryColor.B
                };

                // Marker symbols are recoloured only when AlwaysUsePrimaryColor is set, and each
                // symbol is assigned back to the settings object. A symbol of another kind is left
                // unchanged.
                if (videoGraphicsInfo.PlatformSymbol != null)
                {
                    var symbol = videoGraphicsInfo.PlatformSymbol;
                    if (symbol is IMarkerSymbol)
                    {
                        if (videoGraphicsInfo.AlwaysUsePrimaryColor)
                        {
                            ((IMarkerSymbol)symbol).Color = color;
                        }
                        videoGraphicsInfo.PlatformSymbol = symbol;
                    }
                }

                if (videoGraphicsInfo.FrameCenterSymbol != null)
                {
                    var symbol = videoGraphicsInfo.FrameCenterSymbol;
                    if (symbol is IMarkerSymbol)
                    {
                        if (videoGraphicsInfo.AlwaysUsePrimaryColor)
                        {
                            ((IMarkerSymbol)symbol).Color = color;
                        }
                        videoGraphicsInfo.FrameCenterSymbol = symbol;
                    }
                }

                if (videoGraphicsInfo.FrameOutlineSymbol != null)
                {
                    var symbol = videoGraphicsInfo.FrameOutlineSymbol;
                    if (symbol is IFillSymbol)
                    {
                        var fillSymbol = symbol as IFillSymbol;
                        if (videoGraphicsInfo.AlwaysUsePrimaryColor)
                        {
                            // The outline is replaced by a new simple line that keeps only the old
                            // width; its style is the new line's default.
                            ISimpleLineSymbol line = new SimpleLineSymbol();
                            line.Width = fillSymbol.Outline.Width;
                            line.Color = new RgbColor
                            {
                                Red = videoGraphicsInfo.PrimaryColor.R,
                                Green = videoGraphicsInfo.PrimaryColor.G,
                                Blue = videoGraphicsInfo.PrimaryColor.B
                            };
                            fillSymbol.Outline = line;
                        }
                        videoGraphicsInfo.FrameOutlineSymbol = symbol;
                    }
                }

                UpdateMarkColors();
            }
            catch (AccessViolationException ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Raises OnZoomToVisibleExtentEvent first, then fits the active view around the lon/lat
        /// vertices of the point and outline graphics, scaled by 1.2 each way, so an extent 10
        /// units wide becomes 12. With no usable vertex, the view is not changed.
        /// </summary>
        public void ZoomToVisibleExtent(double xRatio, double yRatio)
        {
            OnZoomToVisibleExtent(new OnZoomToVisibleExtentEventArgs() { VideoItem = this.videoItemVM.VideoItem });

            List<WKSPoint> wKSPointKnownGraphics = new List<WKSPoint>();
            bool graphicInfoMustBeVisible;

            if (VideoGraphicsInfo != null)
            {
                graphicInfoMustBeVisible = CalculateGraphicInfoMustBeVisibleParameter();
                wKSPointKnownGraphics.AddRange(GetGraphicVertexes(graphicInfoMustBeVisible, false)
                    .ToList());
            }

            if ((wKSPointKnownGraphics.Count()) > 0)
            {
                ExpandActiveViewAroundPoints(1.2, 1.2, wKSPointKnownGraphics);
            }
        }

        /// <summary>
        /// Same as the overload above, restricted to the given graphic types; trail and field of
        /// view are removed from the list passed in.
        /// </summary>
        public void ZoomToVisibleExtent(double xRatio, double yRatio, List<GraphicInfoType> graphicInfoTypes = null)
        {
            OnZoomToVisibleExtent(new OnZoomToVisibleExtentEventArgs() { VideoItem = this.videoItemVM.VideoItem });

            List<WKSPoint> wKSPointKnownGraphics = new List<WKSPoint>();
            bool graphicInfoMustBeVisible;

            if (VideoGraphicsInfo != null)
            {
                graphicInfoMustBeVisible = CalculateGraphicInfoMustBeVisibleParameter();
                wKSPointKnownGraphics.AddRange(GetGraphicVertexes(graphicInfoMustBeVisible, false, graphicInfoTypes)
                    .ToList());
            }

            if (wKSPointKnownGraphics.Count() > 0)
            {
                ExpandActiveViewAroundPoints(1.2, 1.2, wKSPointKnownGraphics);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by both ZoomToVisibleExtent overloads before the view changes, carrying the video
        /// item.
        /// </summary>
        public event EventHandler<OnZoomToVisibleExtentEventArgs> OnZoomToVisibleExtentEvent;

        /// <summary>
        /// The null check skips raising when nothing is subscribed.
        /// </summary>
        protected virtual void OnZoomToVisibleExtent(OnZoomToVisibleExtentEventArgs zoomedToVisibleExtentEventArgs)
        {
            if (OnZoomToVisibleExtentEvent != null)
            {
                OnZoomToVisibleExtentEvent(this, zoomedToVisibleExtentEventArgs);
            }
        }

        #endregion Events

        #region Public Commands

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand ClearGraphicInfoPlatformTrailCommand
        {
            get
            {
                if (clearGraphicInfoPlatformTrailCommand == null)
                {
                    clearGraphicInfoPlatformTrailCommand = new RelayCommand(() => ClearGraphicInfoPlatformTrail(), () => CanClearGraphicInfoPlatformTrail());
                }

                return clearGraphicInfoPlatformTrailCommand;
            }
        }

        private ICommand clearGraphicInfoPlatformTrailCommand;

        /// <summary>
        /// Returns true because the constructor adds a PlatformTrail entry and nothing removes it.
        /// </summary>
        private bool CanClearGraphicInfoPlatformTrail()
        {
            GraphicInfo graphicInfo;
            if (graphicInfos.TryGetValue(GraphicInfoType.PlatformTrail, out graphicInfo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand ClearGraphicInfoFieldOfViewCommand
        {
            get
            {
                if (clearGraphicInfoFieldOfViewCommand == null)
                {
                    clearGraphicInfoFieldOfViewCommand = new RelayCommand(() => ClearGraphicInfoFieldOfView(), () => CanClearGraphicInfoFieldOfView());
                }

                return clearGraphicInfoFieldOfViewCommand;
            }
        }

        private ICommand clearGraphicInfoFieldOfViewCommand;

        /// <summary>
        /// Returns true because the constructor adds a FieldOfView entry and nothing removes it.
        /// </summary>
        private bool CanClearGraphicInfoFieldOfView()
        {
            GraphicInfo graphicInfo;
            if (graphicInfos.TryGetValue(GraphicInfoType.FieldOfView, out graphicInfo))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Created on first access; it toggles the tool through EnabledDisplayMapPointOnVideoTool.
        /// </summary>
        public ICommand EnabledDisplayMapPointOnVideoToolCommand
        {
            get
            {
                if (enabledDisplayMapPointOnVideoToolCommand == null)
                {
                    enabledDisplayMapPointOnVideoToolCommand = new RelayCommand(() => EnabledDisplayMapPointOnVideoTool(), () => CanEnabledDisplayMapPointOnVideoTool());
                }

                return enabledDisplayMapPointOnVideoToolCommand;
            }
        }

        private ICommand enabledDisplayMapPointOnVideoToolCommand;

        private bool CanEnabledDisplayMapPointOnVideoTool()
        {
            return true;
        }


        /// <summary>
        /// Created on first access; runs UpdateSymbolColors while a settings object exists.
        /// </summary>
        public ICommand UpdateSymbolColorsCommand
        {
            get
            {
                if (updateSymbolColorsCommand == null)
                {
                    updateSymbolColorsCommand = new RelayCommand(() => UpdateSymbolColors(), () => CanUpdateSymbolColors());
                }

                return updateSymbolColorsCommand;
            }
        }

        private ICommand updateSymbolColorsCommand;

        private bool CanUpdateSymbolColors()
        {
            if (videoGraphicsInfo != null)
            {
                return true;
            }

            return false;
        }

        #endregion Public Commands

        #region IDisposable Implementation

        /// <summary>
        /// Checked by the metadata handler before it extends the trail. While it is false, the
        /// default, every packet that has a camera point clears the trail.
        /// </summary>
        public bool IsSavePlatformTrailMetadataEnabled = false;

        /// <summary>
        /// the key to removing marks from the map on close
        /// </summary>
        private IGraphicTracker graphicTracker;

        /// <summary>
        /// the mapSpatialReference that all graphics will be edited and rendered in
        /// used to project video geodata onto the map
        /// </summary>
        private ISpatialReference mapSpatialReference;

        /// <summary>
        /// details of how graphics show be shown on the map
        /// </summary>
        private IVideoGraphicsInfo videoGraphicsInfo;
        /// <summary>
        /// WGS84 geographic reference set on envelopes and points built from lon/lat vertices in
        /// ExpandActiveViewAroundPoints.
        /// </summary>
        private ISpatialReference wgs1984SpatialReference = GeneralArcObjectsFunctions.GetWGS84GeographicCoordinateSystem();
        /// <summary>
        /// Runs the full dispose and suppresses the finalizer, since everything it would do has
        /// been done.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The managed path detaches both event handlers so the producer and the settings object
        /// stop calling into this instance. The COM trackers are released on both paths, including
        /// from the finalizer, and repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Dispose managed resources.
                VideoGraphicsInfo.PropertyChanged -= VideoGraphicsInfo_PropertyChanged;
                videoItemVM.VideoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= MetadataProducer_VideoMetadataChanged;
            }

            // Dispose unmanaged resources.
            if (GraphicTracker != null)
            {
                // ReleaseComObject drops this instance's runtime-callable-wrapper reference to
                // each tracker.
                Marshal.ReleaseComObject(GraphicTracker);
            }
            if (graphicTrackerMarks != null)
            {
                Marshal.ReleaseComObject(graphicTrackerMarks);
            }

            disposed = true;
        }

        private bool disposed = false;
        /// <summary>
        /// The finalizer path releases only the COM trackers; the handlers are left alone because
        /// the managed objects they belong to may already have been finalized.
        /// </summary>
        ~VideoGraphicsController()
        {
            this.Dispose(false);
        }



        #endregion
    }
}
