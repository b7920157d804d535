using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Editor;
using ESRI.ArcGIS.EngineCore;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.GraphicInfo;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.Commands;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using log4net;
using Point = System.Windows.Point;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    /// <summary>
    /// Ties the frames of one video to the ground through a VideoXform fed from the metadata: it
    /// turns clicks on the frame into marks, measurements and edit sketches on the map, and draws
    /// map features, marks and map points on the frame.
    /// </summary>
    public class VideoDigitizingController : AbstractNotifyPropertyChanged, IVideoDigitizingController, IDisposable
    {
        private static readonly ILog log = ApplicationLog.GetLog(typeof(VideoDigitizingController));

        private const double MetersToFeet = 3.28083989501312;

        private readonly VideoItemVM videoItemVM;
        private readonly VideoXform videoXform = new VideoXform();
        private readonly VideoXformUtils videoXformUtils = new VideoXformUtils();
        private readonly IEditor3 editor;
        private readonly List<IPoint> digitizedPoints = new List<IPoint>();
        private readonly List<Point> digitizedPixels = new List<Point>();
        private readonly ISpatialReference wgs84SpatialReference = GeneralArcObjectsFunctions.GetWGS84GeographicCoordinateSystem();

        private bool isTransformSet;
        private string demFilePath;
        private IRasterLayer demFileLayer;
        private double frameElevation;
        private WKSPointZ[] frameCorners;
        private IPoint measureStart;
        private bool isFeatureScanEnabled;
        private bool isFeatureScanAutoClearEnabled;
        private bool isMarkingEnabled;
        private bool isMeasureDistanceOnVideoEnabled;
        private bool enableDisplayGraphicsCursor;
        private bool disposed;

        public VideoDigitizingController(VideoItemVM item)
        {
            videoItemVM = item;
            editor = ArcMap.Application.FindExtensionByName("ESRI Object Editor") as IEditor3;

            var metadataProducer = videoItemVM.VideoItem.VideoMasterController.MetadataProducer;
            if (metadataProducer != null)
            {
                metadataProducer.VideoMetadataChanged += MetadataProducer_VideoMetadataChanged;
            }

            var frameControl = videoItemVM.VideoPlayerWindow.VideoFrameControl;
            frameControl.MouseLeftButtonUp += VideoFrameControl_MouseLeftButtonUp;
            frameControl.MouseRightButtonUp += VideoFrameControl_MouseRightButtonUp;
        }

        #region IVideoDigitizingController

        /// <summary>
        /// True while the host's editor is in an edit session.
        /// </summary>
        public bool IsEditing
        {
            // editor is null when the host has no editor extension, and then editing is never on.
            get { return editor != null && editor.EditState == esriEditState.esriStateEditing; }
        }

        public bool IsFeatureScanEnabled
        {
            get { return isFeatureScanEnabled; }
            set
            {
                isFeatureScanEnabled = value;
                if (!value)
                {
                    // Turning the scan off removes everything on the symbol canvas, including map
                    // points shown on the frame.
                    FrameControl.SymbolCanvas.Children.Clear();
                }
                else
                {
                    ShowIntersectingMapGeometryOnVideo();
                }
                OnPropertyChanged("IsFeatureScanEnabled");
            }
        }

        public bool IsFeatureScanAutoClearEnabled
        {
            get { return isFeatureScanAutoClearEnabled; }
            set
            {
                isFeatureScanAutoClearEnabled = value;
                OnPropertyChanged("IsFeatureScanAutoClearEnabled");
            }
        }

        public bool IsMarkingEnabled
        {
            get { return isMarkingEnabled; }
            set
            {
                isMarkingEnabled = value;
                if (value)
                {
                    ShowIntersectingMarksOnVideo();
                }
                OnPropertyChanged("IsMarkingEnabled");
            }
        }

        public bool IsMeasureDistanceOnVideoEnabled
        {
            get { return isMeasureDistanceOnVideoEnabled; }
            set
            {
                isMeasureDistanceOnVideoEnabled = value;
                // Switching measuring on or off drops a measurement that has only its first point.
                measureStart = null;
                FrameControl.MeasuringCanvas.Children.Clear();
                OnPropertyChanged("IsMeasureDistanceOnVideoEnabled");
            }
        }

        public IGraphicTracker GraphicTracker { get; set; }

        /// <summary>
        /// While the map tool that shows map points on the video is active, the frame shows a
        /// crosshair and a click on it puts the point on the map.
        /// </summary>
        public bool EnableDisplayGraphicsCursor
        {
            get { return enableDisplayGraphicsCursor; }
            set
            {
                enableDisplayGraphicsCursor = value;
                // The crosshair cursor is read from an embedded resource each time the tool is
                // switched on.
                FrameControl.Cursor = value ? new Cursor(new System.IO.MemoryStream(Properties.Resources.crosshair)) : null;
                OnPropertyChanged("EnableDisplayGraphicsCursor");
            }
        }

        public void ClearMarksFromMap()
        {
            videoItemVM.VideoItem.VideoGraphicsController.RemoveAllMarks();
        }

        public void ClearMarksFromVideo()
        {
            FrameControl.MarkingCanvas.Children.Clear();
        }

        public void ClearAllGraphics()
        {
            FrameControl.SymbolCanvas.Children.Clear();
            FrameControl.MarkingCanvas.Children.Clear();
            FrameControl.MeasuringCanvas.Children.Clear();
            FrameControl.RubberBandingCanvas.Children.Clear();
            measureStart = null;
        }

        /// <summary>
        /// Stores the sketch as a new feature of the current template's layer, in one edit
        /// operation, and starts a new sketch.
        /// </summary>
        public void FinishEditSketch()
        {
            var type = GetGeometryTypeFromCurrentFeatureTemplate();
            // Measuring, not editing, or an empty sketch leaves the sketch untouched.
            if (!IsEditing || digitizedPoints.Count == 0 || type == DigitizingType.None || type == DigitizingType.MeasurementLine)
            {
                return;
            }

            IGeometry geometry;
            if (type == DigitizingType.Point)
            {
                // A point template takes only the last clicked point. The click handler clears the
                // sketch before each point, so the sketch holds one point anyway.
                geometry = digitizedPoints.Last();
            }
            else if (type == DigitizingType.Polygon)
            {
                // The polygon is built from the sketch points in click order.
                geometry = GeneralArcObjectsFunctions.CreatePolygon(digitizedPoints, true, true);
            }
            else
            {
                var polyline = new PolylineClass();
                object missing = Type.Missing;
                foreach (var point in digitizedPoints)
                {
                    polyline.AddPoint(point, ref missing, ref missing);
                }
                geometry = polyline;
            }
            geometry.SpatialReference = wgs84SpatialReference;

            var featureClass = ((IFeatureLayer)editor.CurrentTemplate.Layer).FeatureClass;
            ((IEditor)editor).StartOperation();
            var feature = featureClass.CreateFeature();
            feature.Shape = geometry;
            feature.Store();
            ((IEditor)editor).StopOperation("Digitize on video");

            // The sketch is cleared only after the feature is stored. If storing throws, the
            // sketch stays.
            DeleteEditSketch();
        }

        public void DeleteEditSketch()
        {
            digitizedPoints.Clear();
            digitizedPixels.Clear();
            FrameControl.RubberBandingCanvas.Children.Clear();
        }

        /// <summary>
        /// Marks the map location on the frame, when the frame shows it.
        /// </summary>
        public void DisplayMapGeometryOnVideo(double longitudeX, double latitudeY)
        {
            // Positions the frame does not show, and any call before the transform is set, draw
            // nothing.
            Point? position = MapToCanvas(longitudeX, latitudeY);
            if (position.HasValue)
            {
                AddEllipse(FrameControl.SymbolCanvas, position.Value, 10, Brushes.Yellow);
            }
        }

        /// <summary>
        /// Puts a mark on the map at the ground location under the frame position.
        /// </summary>
        public void DisplayVideoGeometryOnMap(Point screenCoordinate)
        {
            var point = CanvasToMap(screenCoordinate);
            if (point != null)
            {
                videoItemVM.VideoItem.VideoGraphicsController.DisplayMarkOnMap(point);
            }
        }

        /// <summary>
        /// Draws on the frame the features of the map's feature layers that the frame outline
        /// intersects; the features drawn before are cleared first while auto-clear is on.
        /// </summary>
        public void ShowIntersectingMapGeometryOnVideo()
        {
            // Auto-clear empties the symbol canvas before the checks below. A scan with no
            // transform yet still clears the earlier drawing.
            if (IsFeatureScanAutoClearEnabled)
            {
                FrameControl.SymbolCanvas.Children.Clear();
            }
            if (!isTransformSet || frameCorners == null || ArcMap.Document == null)
            {
                return;
            }

            IGeometry frameOutline = MetadataInfo2.CreateGeometry<PolygonClass>(frameCorners, true, false);
            frameOutline.SpatialReference = wgs84SpatialReference;

            UID featureLayerId = new UIDClass { Value = "{40A9E885-5533-11d0-98BE-00805F7CED21}" };
            IEnumLayer layers = ArcMap.Document.FocusMap.get_Layers(featureLayerId, true);
            layers.Reset();
            // The feature layers are taken recursively, so layers inside group layers count too.
            // Hidden layers and layers without a feature class are skipped.
            for (ILayer layer = layers.Next(); layer != null; layer = layers.Next())
            {
                var featureLayer = layer as IFeatureLayer;
                if (featureLayer == null || !layer.Visible || featureLayer.FeatureClass == null)
                {
                    continue;
                }

                ISpatialFilter spatialFilter = new SpatialFilter
                {
                    Geometry = frameOutline,
                    SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects
                };
                // A non-recycling cursor hands out a separate feature object each time, so each
                // ShapeCopy stands alone.
                IFeatureCursor cursor = featureLayer.FeatureClass.Search(spatialFilter, false);
                for (IFeature feature = cursor.NextFeature(); feature != null; feature = cursor.NextFeature())
                {
                    DrawGeometryOnVideo(feature.ShapeCopy);
                }
            }
        }

        /// <summary>
        /// Draws on the frame the marks whose ground location the frame shows.
        /// </summary>
        public void ShowIntersectingMarksOnVideo()
        {
            // Each mark owns a single Ellipse that is reused on every redraw. A WPF element can
            // have only one parent, so the canvas must be cleared before the ellipses are added
            // again.
            FrameControl.MarkingCanvas.Children.Clear();
            foreach (GraphicInfoMark mark in videoItemVM.VideoItem.VideoGraphicsController.GraphicInfoMarks)
            {
                Point? position = MapToCanvas(mark.X, mark.Y);
                if (position.HasValue)
                {
                    // The mark's ellipse is centred on the position by offsetting it by half its
                    // size.
                    mark.Ellipse.SetValue(System.Windows.Controls.Canvas.LeftProperty, position.Value.X - mark.Ellipse.Width / 2);
                    mark.Ellipse.SetValue(System.Windows.Controls.Canvas.TopProperty, position.Value.Y - mark.Ellipse.Height / 2);
                    FrameControl.MarkingCanvas.Children.Add(mark.Ellipse);
                }
            }
        }

        /// <summary>
        /// What a click on the frame digitizes: a measurement while measuring is on, else the
        /// geometry type of the editor's current template.
        /// </summary>
        public DigitizingType GetGeometryTypeFromCurrentFeatureTemplate()
        {
            // Measuring takes priority, so a click measures even during an edit session.
            if (IsMeasureDistanceOnVideoEnabled)
            {
                return DigitizingType.MeasurementLine;
            }
            if (!IsEditing)
            {
                return DigitizingType.None;
            }
            return GeneralArcObjectsFunctions.GetGeometryTypeFromCurrentFeatureTemplate(editor);
        }

        #endregion

        public void Dispose()
        {
            // A repeat call does nothing. The handlers are unhooked once, so the producer and the
            // frame control stop calling into this controller.
            if (disposed)
            {
                return;
            }
            disposed = true;

            var masterController = videoItemVM.VideoItem.VideoMasterController;
            // The metadata producer may be absent, as it may be in the constructor. The handler is
            // then only removed when a producer exists.
            if (masterController != null && masterController.MetadataProducer != null)
            {
                masterController.MetadataProducer.VideoMetadataChanged -= MetadataProducer_VideoMetadataChanged;
            }
            var frameControl = videoItemVM.VideoPlayerWindow.VideoFrameControl;
            frameControl.MouseLeftButtonUp -= VideoFrameControl_MouseLeftButtonUp;
            frameControl.MouseRightButtonUp -= VideoFrameControl_MouseRightButtonUp;
        }

        private Controls.VideoFrameControl FrameControl
        {
            get { return videoItemVM.VideoPlayerWindow.VideoFrameControl; }
        }

        /// <summary>
        /// Sets the transform to the camera the metadata describes and draws the feature scan and
        /// marks again. Frames without the sensor position, attitude and field of view leave the
        /// last transform in place.
        /// </summary>
        private void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            try
            {
                var metadata = e.MetadataInfo2;
                double longitude, latitude, altitude, heading, pitch, roll, azimuth, elevation, rollAngle, horizontalFieldOfView;
                if (metadata == null
                    || !TryGetDouble(metadata, MetaDataUID.UID_SENSOR_LONGITUDE, out longitude)
                    || !TryGetDouble(metadata, MetaDataUID.UID_SENSOR_LATITUDE, out latitude)
                    || !TryGetDouble(metadata, MetaDataUID.UID_SENSOR_TRUE_ALTITUDE, out altitude)
                    || !TryGetDouble(metadata, MetaDataUID.UID_PLATFORM_HEADING_ANGLE, out heading)
                    || !TryGetDouble(metadata, MetaDataUID.UID_SENSOR_HORIZONTAL_FIELD_OF_VIEW, out horizontalFieldOfView))
                {
                    return;
                }
                // These angles are optional. TryGetDouble sets its output to 0 before it can fail,
                // so a missing angle counts as zero.
                TryGetDouble(metadata, MetaDataUID.UID_PLATFORM_PITCH_ANGLE, out pitch);
                TryGetDouble(metadata, MetaDataUID.UID_PLATFORM_ROLL_ANGLE, out roll);
                TryGetDouble(metadata, MetaDataUID.UID_SENSOR_RELATIVE_AZIMUTH_ANGLE, out azimuth);
                TryGetDouble(metadata, MetaDataUID.UID_SENSOR_RELATIVE_ELEVATION_ANGLE, out elevation);
                TryGetDouble(metadata, MetaDataUID.UID_SENSOR_RELATIVE_ROLL_ANGLE, out rollAngle);

                var playerController = videoItemVM.VideoItem.VideoMasterController.VideoPlayerController;
                double columns = playerController.Width;
                double rows = playerController.Height;
                // The pixel grid and the aspect ratio above both need a positive size. With a zero
                // size, the transform is left as it was.
                if (columns <= 0 || rows <= 0)
                {
                    return;
                }
                double verticalFieldOfView;
                if (!TryGetDouble(metadata, MetaDataUID.UID_SENSOR_VERTICAL_FIELD_OF_VIEW, out verticalFieldOfView))
                {
                    // The vertical field of view is scaled from the horizontal one by the aspect
                    // ratio. For example, 40° across a 1280 × 720 video gives 40 × 720 / 1280 =
                    // 22.5°.
                    verticalFieldOfView = horizontalFieldOfView * rows / columns;
                }

                metadata.TryPopulateSpecialValues(false, true, true);
                // The metadata's frame centre elevation has to be read before SetElevationSource
                // runs, because that method falls back to it when no other source is set. A
                // constant elevation then overwrites it, and SetPlatform below receives whichever
                // value won.
                frameElevation = metadata.FrameCenterPoint.HasValue ? metadata.FrameCenterPoint.Value.Z : 0;

                // The transform is set and read under the same lock, so a conversion never sees
                // the video size, field of view and platform from different frames. isTransformSet
                // becomes true only after all of them are set.
                lock (videoXform)
                {
                    videoXform.SetVideoProperties(columns, rows, 0, 0);
                    videoXform.SetFieldOfView(horizontalFieldOfView, verticalFieldOfView);
                    SetElevationSource();
                    // The platform roll and the sensor's relative roll are combined into a single
                    // roll angle.
                    videoXform.SetPlatform(longitude, latitude, altitude, heading, roll + rollAngle, pitch, azimuth, elevation,
                                           metadata.FrameCenterPoint.HasValue,
                                           metadata.FrameCenterPoint.HasValue ? metadata.FrameCenterPoint.Value.X : 0,
                                           metadata.FrameCenterPoint.HasValue ? metadata.FrameCenterPoint.Value.Y : 0,
                                           frameElevation);
                    frameCorners = metadata.FrameCorners;
                    isTransformSet = true;
                }
                if (IsFeatureScanEnabled)
                {
                    ShowIntersectingMapGeometryOnVideo();
                }
                if (IsMarkingEnabled)
                {
                    ShowIntersectingMarksOnVideo();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Takes the ground elevation from the transform settings: a constant, a raster layer of
        /// the map or a raster file, or else the frame centre's elevation from the metadata.
        /// </summary>
        private void SetElevationSource()
        {
            var xFormController = videoItemVM.VideoItem.VideoXFormController;
            var xFormInfo = xFormController == null ? null : xFormController.VideoXFormInfo;
            var type = xFormInfo == null ? AccuracyElevationType.None : xFormInfo.AccuracyElevationType;
            if (type == AccuracyElevationType.Constant)
            {
                frameElevation = xFormInfo.ElevationConstant;
                videoXform.AverageElevation = frameElevation;
            }
            else if (type == AccuracyElevationType.MapLayer && xFormInfo.RasterMapLayer != null)
            {
                videoXform.DemLayer = xFormInfo.RasterMapLayer.RasterLayer;
            }
            else if (type == AccuracyElevationType.File && !string.IsNullOrEmpty(xFormInfo.RasterFilePath))
            {
                // The raster file is opened again only when its path changes. Otherwise the layer
                // opened before is reused.
                if (demFilePath != xFormInfo.RasterFilePath)
                {
                    demFilePath = xFormInfo.RasterFilePath;
                    demFileLayer = GeneralArcObjectsFunctions.OpenRasterFile(System.IO.Path.GetFileName(demFilePath), System.IO.Path.GetDirectoryName(demFilePath));
                }
                videoXform.DemLayer = demFileLayer;
            }
            else
            {
                videoXform.AverageElevation = frameElevation;
            }
        }

        private static bool TryGetDouble(MetadataInfo2 metadata, MetaDataUID key, out double value)
        {
            object attributeValue;
            value = 0;
            if (!metadata.TryGetAttribute(key, out attributeValue) || attributeValue == null)
            {
                return false;
            }
            // A value that cannot be converted to a double throws here. The callers' catch then
            // logs it and skips the frame or click.
            value = Convert.ToDouble(attributeValue);
            return true;
        }

        /// <summary>
        /// The video pixel under a position on the frame, taking a zoomed region into account.
        /// </summary>
        private Point CanvasToPixel(Point position)
        {
            var frame = FrameControl.VideoFrame;
            var panZoom = videoItemVM.VideoItem.VideoPanZoomController;
            var playerController = videoItemVM.VideoItem.VideoMasterController.VideoPlayerController;
            double x = 0, y = 0, width = playerController.Width, height = playerController.Height;
            if (panZoom != null && panZoom.IsZoomed)
            {
                x = panZoom.RegionOfInterest.X;
                y = panZoom.RegionOfInterest.Y;
                width = panZoom.RegionOfInterest.Width;
                height = panZoom.RegionOfInterest.Height;
            }
            // A frame position is scaled to the shown part of the video. Unzoomed, with a 640-wide
            // frame over 1280 columns, x = 100 becomes column 200. Zoomed to a region starting at
            // column 300 and 320 wide, it becomes 300 + 100 × 320 / 640 = 350.
            return new Point(x + position.X * width / frame.ActualWidth, y + position.Y * height / frame.ActualHeight);
        }

        private Point PixelToCanvas(Point pixel)
        {
            var frame = FrameControl.VideoFrame;
            var panZoom = videoItemVM.VideoItem.VideoPanZoomController;
            var playerController = videoItemVM.VideoItem.VideoMasterController.VideoPlayerController;
            double x = 0, y = 0, width = playerController.Width, height = playerController.Height;
            if (panZoom != null && panZoom.IsZoomed)
            {
                x = panZoom.RegionOfInterest.X;
                y = panZoom.RegionOfInterest.Y;
                width = panZoom.RegionOfInterest.Width;
                height = panZoom.RegionOfInterest.Height;
            }
            // This is the inverse of CanvasToPixel. With the same 640-wide frame and a zoomed
            // region starting at 300 and 320 wide, column 350 maps back to x = 100. Columns
            // outside the region give positions outside the frame.
            return new Point((pixel.X - x) * frame.ActualWidth / width, (pixel.Y - y) * frame.ActualHeight / height);
        }

        /// <summary>
        /// The WGS84 ground point under a position on the frame, or null before the metadata has
        /// set the transform.
        /// </summary>
        private IPoint CanvasToMap(Point position)
        {
            if (!isTransformSet)
            {
                return null;
            }
            var pixel = CanvasToPixel(position);
            double longitude = 0, latitude = 0, elevation = frameElevation;
            lock (videoXform)
            {
                // A non-zero result means no ground point was found under the pixel. The click is
                // then ignored, including for measuring and marking.
                if (videoXform.TransformForward(pixel.X, pixel.Y, ref longitude, ref latitude, ref elevation) != 0)
                {
                    return null;
                }
            }
            IPoint point = new PointClass();
            point.PutCoords(longitude, latitude);
            point.SpatialReference = wgs84SpatialReference;
            return point;
        }

        /// <summary>
        /// The frame position of a WGS84 ground location, or null when the frame does not show it.
        /// </summary>
        private Point? MapToCanvas(double longitude, double latitude)
        {
            if (!isTransformSet)
            {
                return null;
            }
            double column = 0, row = 0;
            lock (videoXform)
            {
                if (videoXform.TransformInverse(longitude, latitude, frameElevation, ref column, ref row) != 0)
                {
                    return null;
                }
            }
            var position = PixelToCanvas(new Point(column, row));
            var frame = FrameControl.VideoFrame;
            // The transform can return pixels that are not on screen, for example outside a zoomed
            // region. Anything outside the frame's bounds counts as not shown, and callers skip
            // it.
            if (position.X < 0 || position.Y < 0 || position.X > frame.ActualWidth || position.Y > frame.ActualHeight)
            {
                return null;
            }
            return position;
        }

        private void DrawGeometryOnVideo(IGeometry geometry)
        {
            if (geometry.SpatialReference != null && geometry.SpatialReference.FactoryCode != wgs84SpatialReference.FactoryCode)
            {
                // Features of other coordinate systems are projected to WGS84 before the inverse
                // transform. The shape is a ShapeCopy, so the stored feature is not changed.
                geometry.Project(wgs84SpatialReference);
            }

            var point = geometry as IPoint;
            if (point != null)
            {
                Point? position = MapToCanvas(point.X, point.Y);
                if (position.HasValue)
                {
                    AddEllipse(FrameControl.SymbolCanvas, position.Value, 6, Brushes.Cyan);
                }
                return;
            }

            var pointCollection = geometry as IPointCollection;
            if (pointCollection == null)
            {
                return;
            }
            var polyline = new Polyline { Stroke = Brushes.Cyan, StrokeThickness = 2, IsHitTestVisible = false };
            for (int i = 0; i < pointCollection.PointCount; i++)
            {
                IPoint vertex = pointCollection.get_Point(i);
                Point? position = MapToCanvas(vertex.X, vertex.Y);
                // Vertices the frame does not show are dropped, so the drawn line joins the
                // remaining ones. Fewer than two remaining vertices draw nothing.
                if (position.HasValue)
                {
                    polyline.Points.Add(position.Value);
                }
            }
            if (polyline.Points.Count > 1)
            {
                FrameControl.SymbolCanvas.Children.Add(polyline);
            }
        }

        private static void AddEllipse(System.Windows.Controls.Canvas canvas, Point position, double size, Brush fill)
        {
            var ellipse = new Ellipse
            {
                Width = size,
                Height = size,
                Fill = fill,
                Stroke = Brushes.White,
                StrokeThickness = 1,
                IsHitTestVisible = false
            };
            ellipse.SetValue(System.Windows.Controls.Canvas.LeftProperty, position.X - size / 2);
            ellipse.SetValue(System.Windows.Controls.Canvas.TopProperty, position.Y - size / 2);
            canvas.Children.Add(ellipse);
        }

        /// <summary>
        /// Shows the ground distance between the two clicked positions in the video's units.
        /// </summary>
        private void Measure(Point position, IPoint point)
        {
            // The first click of a pair only stores the start and its frame position. The second
            // click draws the line and label, then resets to wait for a new pair.
            if (measureStart == null)
            {
                FrameControl.MeasuringCanvas.Children.Clear();
                measureStart = point;
                // During a measurement, digitizedPixels holds only the start position.
                digitizedPixels.Clear();
                digitizedPixels.Add(position);
                AddEllipse(FrameControl.MeasuringCanvas, position, 6, Brushes.Orange);
                return;
            }

            double bearing = 0, arc = 0;
            videoXformUtils.DistanceDirection(measureStart.X, measureStart.Y, point.X, point.Y, ref bearing, ref arc);
            // The arc comes in degrees; the ground distance in metres follows from the earth's
            // radius at the start.
            double distance = arc * Math.PI / 180.0 * videoXformUtils.EllipsoidRadius(measureStart.Y);
            string text = videoItemVM.UnitsOfMeasure == UnitsOfMeasure.Imperial
                ? string.Format("{0:0.0} ft", distance * MetersToFeet)
                : string.Format("{0:0.0} m", distance);

            Point start = digitizedPixels[0];
            FrameControl.MeasuringCanvas.Children.Add(new Line
            {
                X1 = start.X, Y1 = start.Y, X2 = position.X, Y2 = position.Y,
                Stroke = Brushes.Orange, StrokeThickness = 2, IsHitTestVisible = false
            });
            var label = new TextBlock { Text = text, Foreground = Brushes.Orange, Background = Brushes.Black, IsHitTestVisible = false };
            label.SetValue(System.Windows.Controls.Canvas.LeftProperty, position.X + 4);
            label.SetValue(System.Windows.Controls.Canvas.TopProperty, position.Y + 4);
            FrameControl.MeasuringCanvas.Children.Add(label);
            measureStart = null;
            digitizedPixels.Clear();
        }

        /// <summary>
        /// A click measures while measuring is on, adds a sketch vertex while editing, and puts a
        /// mark on the map while marking is on.
        /// </summary>
        private void VideoFrameControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Point position = e.GetPosition(FrameControl.VideoFrame);
                IPoint point = CanvasToMap(position);
                if (point == null)
                {
                    return;
                }

                var type = GetGeometryTypeFromCurrentFeatureTemplate();
                // The order decides which mode a click serves. Measuring wins over editing,
                // editing wins over marking, and marking wins over the map-point cursor.
                if (type == DigitizingType.MeasurementLine)
                {
                    Measure(position, point);
                }
                else if (type != DigitizingType.None)
                {
                    if (type == DigitizingType.Point)
                    {
                        // A point template keeps one vertex at a time, so the sketch is cleared
                        // before the new click is added.
                        DeleteEditSketch();
                    }
                    digitizedPoints.Add(point);
                    digitizedPixels.Add(position);
                    AddEllipse(FrameControl.RubberBandingCanvas, position, 6, Brushes.Red);
                }
                else if (IsMarkingEnabled)
                {
                    videoItemVM.VideoItem.VideoGraphicsController.DisplayMarkOnMap(point);
                    // The new mark is drawn on the frame at once instead of waiting for the next
                    // metadata change.
                    ShowIntersectingMarksOnVideo();
                }
                else if (EnableDisplayGraphicsCursor)
                {
                    DisplayVideoGeometryOnMap(position);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Opens the frame's context menu with the current sketch and the frame's pixel corners.
        /// </summary>
        private void VideoFrameControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var frame = FrameControl.VideoFrame;
                // The corners go clockwise from the top left of the frame. They are null until the
                // metadata has set the transform.
                var frameCornerPixels = isTransformSet
                    ? new List<Point> { new Point(0, 0), new Point(frame.ActualWidth, 0), new Point(frame.ActualWidth, frame.ActualHeight), new Point(0, frame.ActualHeight) }
                    : null;
                var command = new ContextMenuSelectedVideoCommand(videoItemVM, digitizedPoints, frameCornerPixels, GetGeometryTypeFromCurrentFeatureTemplate());
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
    }
}
