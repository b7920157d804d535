using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    /// <summary>
    /// Maps frame pixels to ground longitude/latitude and back. SetVideoProperties and SetPlatform
    /// must both run first, or both transforms return 1 and leave outputs untouched or zeroed.
    /// </summary>
    public class VideoXform
    {
        //Video frame properties
        private double videoColumns;
        private double videoRows;
        private double horizontalFieldOfView;
        private double verticalFieldOfView;
        private double principalPointX;
        private double principalPointY;
        private double radialDistortion;
        private bool isVideoSet;

        //Platform parameters set when transformation is established
        private double sensorLongitude;
        private double sensorLatitude;
        private double sensorAltitude;
        private double sensorHeading;
        private double sensorRoll;
        private double sensorPitch;
        private double cameraRelativeAzimuth;
        private double cameraRelativeElevation;

        //These refer to the frame center line of sight
        private double lookAzimuthOrigin;
        private double lookElevationOrigin;

        //Used to rotate the look vector due to nonzero azimuth and elevation settings
        private double frameRotation;

        //Set when transform is established
        private bool isFrameSet;


        //used by the transform functions
        private double originColumn;
        private double originRow;
        private double pixelSize;

        /// <summary>
        /// The calculated mean angular spacing between the 
        /// pixels. This does not take into account any 
        /// radial distortion, it is calculated solely from 
        /// the FOV and the number of rows and columns in the 
        /// image frame.
        /// </summary>
        private double calculatedPixelSize;

        //Conversion factor from degrees to radians
        private double degreesToRadians;

        //Rotations from ECEF Earth frame to Sensor-centric frame
        private double rotate1;
        private double rotate2;
        private bool isDemSet;

        //Earth-centered Earth-fixed vector for the sensor location
        private WKSPointZ sensorEcef;

        //ECEF vector for the sensor in the sensor-centric reference frame
        private WKSPointZ sensorEcefSensorCentric;

        //ECEF vector for a specified location on the earth
        private WKSPointZ groundEcef;

        //ECEF vector for a location in the sensor-centric frame
        private WKSPointZ groundEcefSensorCentric;

        //Look vector used for inverse transforms
        private WKSPointZ lookVector;

        /// <summary>
        /// Every transform goes through this helper.
        /// </summary>
        private VideoXformUtils videoXformUtilities = null;

        //DEM used for elevation source
        private IRasterLayer demLayer = null;

        private double averageElevation;

        //Geographic WGS84 spatial reference of the longitude/latitude locations
        private ISpatialReference wgs84SpatialReference = GeneralArcObjectsFunctions.GetWGS84GeographicCoordinateSystem();

        /// <summary>
        /// Defaults are a 10 by 5 degree field of view and a distortion multiplier of 1. The pixel
        /// size stays 0 until SetFieldOfView runs, so inverse transforms divide by zero until then.
        /// </summary>
        public VideoXform()
        {
            videoXformUtilities = new VideoXformUtils();

            isFrameSet = false;
            isVideoSet = false;

            demLayer = null;
            isDemSet = false;

            degreesToRadians = 0.017453292519943295;

            sensorEcef = new WKSPointZ();
            groundEcef = new WKSPointZ();
            sensorEcefSensorCentric = new WKSPointZ();
            groundEcefSensorCentric = new WKSPointZ();

            horizontalFieldOfView = 10.0;
            verticalFieldOfView = 5.0;
            radialDistortion = 1.0;
        }

        /// <summary>
        /// Set the DEM object
        /// </summary>
        public IRasterLayer DemLayer
        {
            get
            {
                return demLayer;
            }
            set
            {
                demLayer = value;

                // A DEM layer switches elevation lookups to the raster, and null switches back to
                // averageElevation.
                if (demLayer != null)
                    isDemSet = true;
                else
                    isDemSet = false;
            }
        }

        /// <summary>
        /// Elevation used when no DEM is set
        /// </summary>
        public double AverageElevation
        {
            get
            {
                return averageElevation;
            }
            set
            {
                averageElevation = value;

                // Setting an average elevation turns DEM lookups off even while a layer is still
                // assigned.
                isDemSet = false;
            }
        }

        #region setVideoProperties

        /// <summary>
        /// Required. Set the video properties. 
        /// </summary>
        /// <param name="Columns"></param>
        /// <param name="Rows"></param>
        /// <param name="PrincipalPointX"></param>
        /// <param name="PrincipalPointY"></param>
        /// <returns></returns>
        public int SetVideoProperties(double Columns, double Rows, double PrincipalPointX, double PrincipalPointY)
        {
            int retVal = 0;

            videoColumns = Columns;
            videoRows = Rows;

            principalPointX = PrincipalPointX;
            principalPointY = PrincipalPointY;

            //Midway between columns 0 and N-1 is (N-1)/2
            //under the assumption that the pixel origin is 0,0
            //and the principal point is where the optical axis 
            //intersects the frame.
            originColumn = ((videoColumns - 1) / 2.0) + principalPointX;

            //Midway between rows 0 and M-1 is (M-1)/2
            originRow = ((videoRows - 1) / 2.0) - principalPointY;

            isVideoSet = true;

            return retVal;
        }

        #endregion setVideoProperties

        #region setFieldOfView

        /// <summary>
        /// Optional. The field of view must be set prior to SetPlatform.
        /// </summary>
        /// <param name="HorizontalFieldOfView">The field of view across the columns of the frame.</param>
        /// <param name="VerticalFieldOfView">The field of view across the rows of the frame.</param>
        public void SetFieldOfView(double HorizontalFieldOfView, double VerticalFieldOfView)
        {
            horizontalFieldOfView = HorizontalFieldOfView;
            verticalFieldOfView = VerticalFieldOfView;

            // Divides by the frame size, so SetVideoProperties must run before this call.
            // Otherwise the columns and rows are 0 and the pixel size becomes infinite.
            double a = horizontalFieldOfView / videoColumns;
            double b = verticalFieldOfView / videoRows;

            // Averages the degrees per pixel of both axes. For example, 10/640 and 5/480 give
            // about 0.0130 degrees per pixel.
            calculatedPixelSize = (a + b) / 2.0;
            // Keeps the distortion already set, so SetRadialDistortion and SetFieldOfView can run
            // in either order.
            pixelSize = calculatedPixelSize * radialDistortion;
        }

        #endregion setFieldOfView

        #region radialDistortion

        /// <summary>
        /// Optional. The radial distortion must be set prior to SetPlatform.
        /// </summary>
        /// 
        /// <remarks>
        /// The multiplier will be applied to the default pixelSize
        /// which is calculated from the FOV and the number of 
        /// rows and columns in the image frame. 
        /// </remarks>
        /// 
        /// <param name="RadialDistortion"></param>
        public void SetRadialDistortion(double RadialDistortion)
        {
            radialDistortion = RadialDistortion;

            // Recomputed from the undistorted size, so calling this twice never compounds the
            // multiplier.
            pixelSize = calculatedPixelSize * radialDistortion;
        }
        #endregion setRadialDistortion

        #region setPlatform

        /// <summary>
        /// Required. Use the platform characteristics and accurately determine the platform and camera orientation.
        /// </summary>
        /// <param name="SensorLongitude"></param>
        /// <param name="SensorLatitude"></param>
        /// <param name="SensorAltitude"></param>
        /// <param name="SensorHeading"></param>
        /// <param name="SensorRoll"></param>
        /// <param name="SensorPitch"></param>
        /// <param name="CameraRelativeAzimuth"></param>
        /// <param name="CameraRelativeElevation"></param>
        /// <param name="UseCenterForAzElev">whether to use the datacenter longitude, latitude, elevation to compute the azimuth and elevation angles</param>
        /// <param name="CenterLongitude">longitude for the data center</param>
        /// <param name="CenterLatitude">latitude for the data center</param>
        /// <param name="CenterElevation">elevation for the data center</param>
        /// <returns></returns>
        public int SetPlatform(double SensorLongitude, double SensorLatitude, double SensorAltitude,
                               double SensorHeading, double SensorRoll, double SensorPitch,
                               double CameraRelativeAzimuth, double CameraRelativeElevation,
                               bool UseCenterForAzElev, double CenterLongitude, double CenterLatitude,
                               double CenterElevation)
        {
            int retVal = 0;

            //We just store these values and we wait until frame center is calculated
            sensorLongitude = SensorLongitude;
            sensorLatitude = SensorLatitude;
            sensorAltitude = SensorAltitude;
            sensorHeading = SensorHeading;
            sensorRoll = SensorRoll;
            sensorPitch = SensorPitch;
            cameraRelativeAzimuth = CameraRelativeAzimuth;
            cameraRelativeElevation = CameraRelativeElevation;

            double az, elev;
            double theta;
            double distance;

            //The look vector starts along -y
            lookVector = new WKSPointZ();
            // Applies the camera angles first and then the platform attitude. The rotation order
            // pitch, roll, heading matters, and changing it changes the line of sight.
            videoXformUtilities.VectorFromPolar(cameraRelativeAzimuth, cameraRelativeElevation, ref lookVector);

            //rotations are about fixed axes
            // rotate about x
            videoXformUtilities.RotateAboutX(ref lookVector, sensorPitch);
            // rotate about y
            videoXformUtilities.RotateAboutY(ref lookVector, sensorRoll);
            // rotate about z
            videoXformUtilities.RotateAboutZ(ref lookVector, -sensorHeading);

            //Calculate azimuth and elevation for frame center
            az = 0.0;
            elev = 0.0;
            videoXformUtilities.VectorDirections(lookVector, ref az, ref elev);

            /*
             * Azimuth must be zero to 360
             */
            theta = 90.0 - az;
            if (theta < 0.0) { theta += 360.0; }

            lookAzimuthOrigin = theta;
            lookElevationOrigin = elev;

            //Calculate the angle needed to rotate the look vector
            //to obtain a zero az/elev relationship between the corners of the FOV
            WKSPointZ v = new WKSPointZ();
            // This test vector is rotated through camera and platform angles and then back through
            // the camera angles. What remains is the roll of the frame about the line of sight.
            v.Y = System.Math.Sin(-cameraRelativeElevation * System.Math.PI / 180d);
            v.Z = System.Math.Cos(-cameraRelativeElevation * System.Math.PI / 180d);
            v.X = 0.0;

            videoXformUtilities.RotateAboutZ(ref v, -cameraRelativeAzimuth);

            videoXformUtilities.RotateAboutX(ref v, sensorPitch);

            videoXformUtilities.RotateAboutY(ref v, sensorRoll);

            videoXformUtilities.RotateAboutZ(ref v, cameraRelativeAzimuth);

            videoXformUtilities.RotateAboutX(ref v, -cameraRelativeElevation);

            // Ratio X/Z feeds Asin unclamped; a ratio outside -1..1 yields NaN and every later
            // transform returns NaN.
            frameRotation = System.Math.Asin(v.X / v.Z) * 180.0 / System.Math.PI;

            /*
             * Set up the reference system 
             */
            EstablishACRefSystem();

            /*
             * If we are requested to use the datacenter to compute the azimuth and elevation angles
             * let's do it
             */
            if (UseCenterForAzElev)
            {
                /*
                 * Convert the data center Longitude, Latitude, and Elevation to Cartesian coordinates
                 */
                WKSPointZ CenterEcef = new WKSPointZ();

                /*
                 * Get the DEM elevation at the data center longitude and latitude
                 */
                GetElevationFromLongitudeLatitude(CenterLongitude, CenterLatitude);

                videoXformUtilities.ConvertLonLatToECEF(CenterLongitude, CenterLatitude, CenterElevation, ref CenterEcef);

                /*
                 * Convert the /aircraft and the data center Cartesian coordinate to the sensor centric system
                 */
                EcefToSensorCentric(ref CenterEcef);

                double dX = CenterEcef.X - sensorEcefSensorCentric.X;
                double dY = CenterEcef.Y - sensorEcefSensorCentric.Y;
                double dZ = CenterEcef.Z - sensorEcefSensorCentric.Z;

                distance = System.Math.Sqrt(dX * dX + dY * dY);

                theta = 90.0 - ((System.Math.Atan2(dY, dX)) / degreesToRadians);

                if (theta < 0.0) { theta += 360.0; }

                // The elevation angle is below zero when the center is under the sensor.
                lookElevationOrigin = (System.Math.Atan2(dZ, distance)) / degreesToRadians;

                lookAzimuthOrigin = theta;
            }

            // Set even if the UseCenterForAzElev branch was skipped, so the attitude-derived look
            // angles stand.
            isFrameSet = true;

            return retVal;
        }

        #endregion setPlatform

        #region TransformForward

        /// <summary>
        /// Returns 0 on success and 1 before setup. Elevation is both input, the first guess for
        /// the intersection height, and output, the final height used.
        /// </summary>
        public int TransformForward(double Column, double Row, ref double Longitude, ref double Latitude,
                                    ref double Elevation)
        {
            int retVal = 1;

            if ((!isFrameSet) || (!isVideoSet))
            {
                return retVal;
            }

            //keep record of the starting elevation
            double iElevation = Elevation;

            double dColumn = Column - originColumn;
            // Row is subtracted the other way so that up in the frame is positive.
            double dRow = originRow - Row;
            double linear = System.Math.Atan2(dRow, dColumn);
            double polarDist = System.Math.Sqrt(dColumn * dColumn + dRow * dRow) * pixelSize;

            // Converts the pixel's math angle to a bearing around the frame center, then adds the
            // frame roll.
            double polarAz = 90.0 - (linear / degreesToRadians);

            polarAz = polarAz + frameRotation;

            double az2 = 0.0;
            double elev2 = 0.0;
            double az1 = lookAzimuthOrigin;

            // FindSecondPoint wraps longitudes to -180..180, so the start azimuth is brought into
            // that range first.
            if (az1 > 180.0) { az1 -= 360.0; }
            if (az1 < -180.0) { az1 += 360.0; }

            if (polarDist > 0.0)
            {
                videoXformUtilities.FindSecondPoint(az1, lookElevationOrigin, polarAz, polarDist, ref az2, ref elev2);
            }
            else
            {
                /*
                 * The polar distance is zero, hence we are on the optical axis of vision
                 * and thus az2 =az1 and elev2 =elev1
                 */
                az2 = az1;
                elev2 = lookElevationOrigin;
            }


            double[] sensorVector = new double[3];
            double[] lookVector = new double[3];

            sensorVector[0] = sensorEcef.X;
            sensorVector[1] = sensorEcef.Y;
            sensorVector[2] = sensorEcef.Z;

            WKSPointZ look = new WKSPointZ();

            /*
             * Convert the  look vector into polar coordinates (i.e. aiumuth az2 and elevetion elev2)
             * and the corresponding cartasian coordinate x, y ,z , rotate into ecef system
             */
            videoXformUtilities.VectorFromPolar(az2, elev2, ref look);
            SensorCentricToEcef(ref look);

            lookVector[0] = look.X;
            lookVector[1] = look.Y;
            lookVector[2] = look.Z;

            // The first intersection uses the caller's elevation. Without a DEM, newElevation
            // equals it and the loop below never runs.
            videoXformUtilities.FindIntersection(ref sensorVector, ref lookVector, iElevation, ref Longitude, ref Latitude);


            double oldElevation = iElevation;
            double newElevation = iElevation;

            if (isDemSet)
            {
                newElevation = GetElevationFromLongitudeLatitude(Longitude, Latitude);
            }

            //quit the loop until two consecutive  elevation values return the difference within 1 feet
            int counter = 0;
            // At most 4 refinements, stopping once successive DEM heights differ by 1 unit or
            // less. On steep terrain the result may still be off by more.
            while (System.Math.Abs(newElevation - oldElevation) > 1.0 && counter < 4)
            {
                videoXformUtilities.FindIntersection(ref sensorVector, ref lookVector, newElevation, ref Longitude, ref Latitude);

                oldElevation = newElevation;

                if (isDemSet)
                {
                    newElevation = GetElevationFromLongitudeLatitude(Longitude, Latitude);
                }                

                counter++;
            }

            //record it so the intercept with newElevation can be calculated
            Elevation = newElevation;

            return 0;
        }

        #endregion TransformForward


        #region TransformInverse

        /// <summary>
        /// Returns 0 on success. Before setup, Column and Row are set to 0 and 1 is returned.
        /// </summary>
        public int TransformInverse(double Longitude, double Latitude, double Elevation, ref double Column, ref double Row)
        {
            int retVal = 1;

            Column = 0.0;
            Row = 0.0;

            if ((!isFrameSet) || (!isVideoSet))
            {
                return retVal;
            }

            videoXformUtilities.ConvertLonLatToECEF(Longitude, Latitude, Elevation, ref groundEcef);

            // WKSPointZ is a struct, so this copy keeps groundEcef unrotated.
            groundEcefSensorCentric = groundEcef;
            EcefToSensorCentric(ref groundEcefSensorCentric);

            /*
             * Circulating the ground and sensor ,calculate the distance ect
             */
            double dX = groundEcefSensorCentric.X - sensorEcefSensorCentric.X;
            double dY = groundEcefSensorCentric.Y - sensorEcefSensorCentric.Y;
            double dZ = groundEcefSensorCentric.Z - sensorEcefSensorCentric.Z;

            double distance = System.Math.Sqrt(dX * dX + dY * dY);

            double slantDistance = System.Math.Sqrt(distance * distance + dZ * dZ);

            // Despite the names, this variable holds the elevation angle and the next one holds
            // the bearing. DistanceDirection is fed accordingly.
            double azimuth = (System.Math.Atan2(dZ, distance)) * 180.0 / System.Math.PI;

            double elevation = 90.0 - ((System.Math.Atan2(dY, dX)) * 180.0 / System.Math.PI);

            /*
               Make sure that the azimuth is between -180 to 180
            */
            while (elevation < 0.0) { elevation += 360.0; }
            while (elevation >= 360.0) { elevation -= 360.0; }

            if (elevation > 180.0) { elevation -= 360.0; }

            double finalAz = 0.0;
            double finalDist = 0.0;

            double thisAz = lookAzimuthOrigin;

            if (thisAz > 180.0) { thisAz -= 360.0; }

            double testAz = thisAz;
            double testElev = lookElevationOrigin;

            // Only a point matching the frame center in both angles maps to the origin
            // pixel.
            if (System.Math.Abs(thisAz - elevation) > 0.00001 || System.Math.Abs(lookElevationOrigin - azimuth) > 0.00001)
            {
                /*
                 * The frame center is pointing 
                 */
                videoXformUtilities.DistanceDirection(thisAz, lookElevationOrigin, elevation, azimuth, ref finalAz,
                                                      ref finalDist);


                // The frame roll is removed before splitting into column and row offsets, the
                // reverse of TransformForward.
                finalAz = finalAz - frameRotation;

                double r = (90.0 - finalAz) * degreesToRadians;
                double dCol = finalDist * System.Math.Cos(r) / pixelSize;
                double dRow = finalDist * System.Math.Sin(r) / pixelSize;

                Column = originColumn + dCol;
                Row = originRow - dRow;
            }
            else
            {
                /*
                 * The location is aligned with the entire frame center
                 */
                Column = originColumn;
                Row = originRow;
            }

            return 0;
        }

        #endregion TransformInverse

        #region establishACRefSystem

        /// <summary>
        /// Set up the secondary reference system
        /// </summary>
        private void EstablishACRefSystem()
        {
            /*
             * Convert the the sensor longitude, latitude, and altitude to ECEF
             */
            videoXformUtilities.ConvertLonLatToECEF(sensorLongitude, sensorLatitude, sensorAltitude, ref sensorEcef);

            /*
             * Determine the direction of the earth center from the sensor ECEF location
             */
            double az = 0.0;
            double elev = 0.0;

            videoXformUtilities.VectorDirections(sensorEcef, ref az, ref elev);

            /*
             * Determine the reference system geometry
             */
            rotate1 = (-90.0 - az);
            // These two angles turn the ECEF axes so that Z points along the sensor's radial
            // direction, giving a local up-based frame.
            rotate2 = (-90.0 + elev);

            /*
             * Rotate the sensor ECEF vector into the new reference system
             */
            sensorEcefSensorCentric = sensorEcef;
            EcefToSensorCentric(ref sensorEcefSensorCentric);
        }

        /// <summary>
        /// Rotate the vector from the ECEF system into the sensor-centric system
        /// </summary>
        /// <param name="PointVector"></param>
        private void EcefToSensorCentric(ref WKSPointZ PointVector)
        {
            // Order matters: Z then X here, and the reverse with negated angles in
            // SensorCentricToEcef.
            videoXformUtilities.RotateAboutZ(ref PointVector, rotate1);
            videoXformUtilities.RotateAboutX(ref PointVector, rotate2);
        }

        /// <summary>
        /// Rotate the vector from the sensor-centric system back into the ECEF system
        /// </summary>
        /// <remarks>
        /// It is just the opposite direction of the function EcefToSensorCentric
        /// </remarks>
        /// <param name="PointVector"></param>
        private void SensorCentricToEcef(ref WKSPointZ PointVector)
        {
            videoXformUtilities.RotateAboutX(ref PointVector, -rotate2);
            videoXformUtilities.RotateAboutZ(ref PointVector, -rotate1);
        }

        #endregion establishACRefSystem

        #region getElevationFromGrid

        /// <summary>
        /// Get elevation from DEM (Raster).
        /// </summary>
        /// <param name="Longitude"></param>
        /// <param name="Latitude"></param>
        /// <returns></returns>
        public double GetElevationFromLongitudeLatitude(double Longitude, double Latitude)
        {
            // The fallback is averageElevation whenever there is no DEM, the read fails, or the
            // pixel has no value.
            double elevationValue = averageElevation;

            //no need to change the value if it is not set
            if (!isDemSet)
            {
                return elevationValue;
            }

            try
            {
                int x = 0;
                int y = 0;
                IRaster raster = demLayer.Raster;

                IRasterProps props = (IRasterProps) raster;

                // make sure the spatial reference of the points and the DEM are the same
                // before we locate which pixel to read from using the map coordinates.
                if (props.SpatialReference.FactoryCode != wgs84SpatialReference.FactoryCode)
                {
                    // The location in longitude, latitude does not match the 
                    // spatial reference of the DEM pixel.
                    // Convert the longitude latitude point to the spatial reference of 
                    // the DEM before locating the pixel

                    IPoint pnt = new PointClass();
                    pnt.PutCoords(Longitude, Latitude);
                    pnt.SpatialReference = wgs84SpatialReference;

                    IGeometry geom = pnt;
                    // Project changes pnt in place, so pnt.X and pnt.Y afterwards are in DEM
                    // units.
                    geom.Project(props.SpatialReference);

                    ((IRaster2)raster).MapToPixel(pnt.X, pnt.Y, out x, out y);
                }
                else
                {
                    ((IRaster2) raster).MapToPixel(Longitude, Latitude, out x, out y);
                }

                IPnt size = new PntClass();
                size.SetCoords(1, 1);

                IPnt location = new PntClass();
                location.SetCoords(x, y);

                // Reads just a 1 by 1 block at the located pixel of band 0.
                IPixelBlock block = raster.CreatePixelBlock(size);
                raster.Read(location, block);

                //Read the elevation of the pixel
                object val = block.GetVal(0, 0, 0);

                if (val != null)
                {
                    elevationValue = System.Convert.ToDouble(val);
                }
                else
                {
                    return elevationValue;
                }                
            }
            catch
            {
                return elevationValue;
            }

            return elevationValue;
        }

        #endregion getElevationFromGrid
    }
}
