using System;
using System.Linq;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Functions
{
    public class UXForm
    {
        private double m_DemInterpolationInterval = 50.0; // DEM "pixel" spacing
        private double m_videoColumns;
        private double m_videoRows;
        private double m_HorizontalFieldOfView;
        private double m_VerticalFieldOfView;
        private double m_PPx;
        private double m_PPy;
        private bool m_videoSet;


        private double m_acLon;
        private double m_acLat;
        private double m_acAltitude;
        private double m_acHeading;
        private double m_acRoll;
        private double m_acPitch;

        private double m_relAzimuth;
        private double m_relElev;
        private double m_relRotation;

        private double m_lookAzimuth0;
        private double m_lookElevation0;

        private bool m_frameSet;
        private bool m_demSet;

        private double m_col0;
        private double m_row0;

        private double m_calculatedHorizontalPixelSize;
        private double m_calculatedVerticalPixelSize;

        private double m_degToRad;
        private double m_radToDeg;

        private double m_rotate1, m_rotate2, m_rotate3;
        private double m_ZOffset;

        private double m_demAverageElevation;

        private VideoXformUtils xfUtils;

        private double fwdLOSlongitude;
        private double fwdLOSdip;

        public UXForm()
        {
            xfUtils = new VideoXformUtils();

            m_frameSet = false;
            m_videoSet = false;
            m_demSet = false;

            m_degToRad = 0.0174532925199432958;
            m_radToDeg = 1.0 / m_degToRad;

            m_HorizontalFieldOfView = 10.0;
            m_VerticalFieldOfView = 5.0;

            fwdLOSlongitude = 0.0;
            fwdLOSdip = 0.0;
        }

        ~UXForm()
        {
        }

        public double lookAz0 { get { return m_lookAzimuth0; } }
        public double lookElev0 { get { return m_lookElevation0; } }

        public double AverageElevation
        {
            get { return m_demAverageElevation; }
            set { m_demAverageElevation = value; m_demSet = true; }
        }

        public double VideoColumns
        {
            get { return m_videoColumns; }
            set { m_videoColumns = value; }
        }

        public double VideoRows
        {
            get { return m_videoRows; }
            set { m_videoRows = value; }
        }

        public double PPAx
        {
            get { return m_PPx; }
            set { m_PPx = value; }
        }

        public double PPAy
        {
            get { return m_PPy; }
            set { m_PPy = value; }
        }

        public double HorizontalFOV
        {
            get { return m_HorizontalFieldOfView; }
            set 
            {
                m_HorizontalFieldOfView = value;
                if ((m_videoColumns > 0) && (m_videoRows > 0))
                {
                    // The vertical FOV follows the frame aspect ratio, so pixels stay square in
                    // angle. For 10 degrees over 640 by 480 this gives 7.5 degrees, and both pixel
                    // sizes become 10/640 = 0.015625 degrees.
                    m_VerticalFieldOfView = m_HorizontalFieldOfView * (m_videoRows / m_videoColumns);
                    m_calculatedHorizontalPixelSize = m_HorizontalFieldOfView / m_videoColumns;
                    m_calculatedVerticalPixelSize = m_VerticalFieldOfView / m_videoRows;
                }
            }
        }

        public double VerticalFOV
        {
            get { return m_VerticalFieldOfView; }
            set 
            { 
                m_VerticalFieldOfView = value;
                if ((m_videoColumns > 0) && (m_videoRows > 0))
                {
                    // Mirror of the HorizontalFOV setter. Set the video size first, or the FOV is
                    // stored but the pixel sizes stay stale or zero.
                    m_HorizontalFieldOfView = m_VerticalFieldOfView * (m_videoColumns / m_videoRows);
                    m_calculatedHorizontalPixelSize = m_HorizontalFieldOfView / m_videoColumns;
                    m_calculatedVerticalPixelSize = m_VerticalFieldOfView / m_videoRows;
                }
            }
        }

        public double SensorLongitude
        {
            get { return m_acLon; }
            set { m_acLon = value; }
        }

        public double SensorLatitude
        {
            get { return m_acLat; }
            set { m_acLat = value; }
        }

        public double SensorAltitude
        {
            get { return m_acAltitude; }
            set { m_acAltitude = value; }
        }

        public double SensorHeading
        {
            get { return m_acHeading; }
            set { m_acHeading = value; }

        }

        public double SensorPitch
        {
            get { return m_acPitch; }
            set { m_acPitch = value; }

        }

        public double SensorRoll
        {
            get { return m_acRoll; }
            set { m_acRoll = value; }

        }

        public double CameraRelaltiveAzimuth
        {
            get { return m_relAzimuth; }
            set { m_relAzimuth = value; }

        }

        public double CameraRelaltiveElevation
        {
            get { return m_relElev; }
            set { m_relElev = value; }

        }

        public double CameraRelaltiveRotation
        {
            get { return m_relRotation; }
            set { m_relRotation = value; }

        }

        // Set the properties for the video frame
        public int setVideoProperties(double columns, double rows, double ppx, double ppy)
        {
            VideoColumns = columns;
            VideoRows = rows;
            PPAx = ppx;
            PPAy = ppy;
            // Principal-point column: the frame centre (columns-1)/2 shifted right by PPx. For 640
            // columns and PPx 0 this is 319.5, so no pixel centre sits exactly on the axis.
            m_col0 = ((m_videoColumns - 1) / 2.0) + m_PPx;
            // Principal-point row: the centre row shifted by -PPy. Rows grow downward while PPy is
            // taken as growing upward, hence the opposite sign to the column.
            m_row0 = ((m_videoRows - 1) / 2.0) - m_PPy;
            setVideoFOV(m_HorizontalFieldOfView, m_VerticalFieldOfView);
            m_videoSet = true;
            return 0;
        }

        public void setVideoFOV(double horizontalFOV, double verticalFOV)
        {
            m_HorizontalFieldOfView = horizontalFOV;
            m_VerticalFieldOfView = verticalFOV;

            if ((m_videoColumns > 0) && (m_videoRows > 0))
            {
                // Unlike the FOV setters, both FOVs are kept as given, so non-square angular
                // pixels are possible. The pixel sizes are only refreshed once the frame size is
                // known.
                m_calculatedHorizontalPixelSize = m_HorizontalFieldOfView / m_videoColumns;
                m_calculatedVerticalPixelSize = m_VerticalFieldOfView / m_videoRows;
            }

        }

        /// <summary>
        /// Caches the attitude and the boresight look direction, then rebuilds the aircraft-centred
        /// frame. It must run before transformForward or transformInverse, which return 1 until
        /// both this and setVideoProperties have been called.
        /// </summary>
        public int setPlatform(double acLon, double acLat, double acAlt,
            double acHeading, double acRoll, double acPitch,
            double relAz, double relElev, double relRotation)
        {
            m_acLon = acLon;
            m_acLat = acLat;
            m_acAltitude = acAlt;
            m_acHeading = acHeading;
            m_acRoll = acRoll;
            m_acPitch = acPitch;

            m_relAzimuth = relAz;
            m_relElev = relElev;
            m_relRotation = relRotation;

            WKSPointZ ptV = new WKSPointZ();

            // Compute the initial pointing direction of the camera
            ptV.X = ptV.Z = 0.0;
            ptV.Y = 1.0;
            // The camera angles are applied before the aircraft attitude, in the same order as in
            // transformForward. Changing the order in one place only makes lookAz0 disagree with
            // the projected pixels.
            xfUtils.rotateAboutX(ref ptV, m_relElev);		// Elevation up, positive to look up
            xfUtils.rotateAboutZ(ref ptV, -m_relAzimuth);		// Azimuth clockwise, positive to look right

            xfUtils.rotateAboutX(ref ptV, m_acPitch);		// Aircraft Pitch. For Arcade coordinates, +Roll tilts nose towards -Y (ground)
            xfUtils.rotateAboutY(ref ptV, m_acRoll);		// Aircraft Roll. For Arcade coordinates, +Roll tilts right wing towards +Z (sky)
            xfUtils.rotateAboutZ(ref ptV, -m_acHeading);		// Aircraft Heading. For Arcade coordinates, rotates clockwise (nose towards +X) around vertical axis

            // Now extract line-of-sight azimuth and elevation from ptV and store for future reference
            double frameLOSlongitude = 0.0;
            double frameLOSdip = 0.0;
            xfUtils.VectorDirections(ptV, ref frameLOSlongitude, ref frameLOSdip);
            // VectorDirections measures longitude counter-clockwise from +X. Subtracting from 90
            // turns it into a clockwise azimuth, kept in the range 0..360.
            double frameAngle = 90.0 - frameLOSlongitude;           // Adjust for Arcade's coordinate system
            if (frameAngle < 0.0)
                frameAngle = frameAngle + 360.0;

            m_lookAzimuth0 = frameAngle;
            m_lookElevation0 = frameLOSdip;

            // Must follow the storing of m_acLon, m_acLat and m_acAltitude, because the ECEF
            // rotations are built from them.
            establishACRefSystem();
            m_frameSet = true;

            return 0;
        }

        // Notation: ptVideo has integer-valued coordinates at pixel centers (essentially, pixels have coordinates
        // ranging 0..columns-1, 0..rows-1),
        // viewCenter is relative to the aircraft's INU, with basic arcade conventions (+X north, +Y vertical, +Z to right wing)
        // However, "globe convention" axes +ECEF-X through (0,0), +ECEF-Y through (90,0), +ECEF-Z through the North Pole are
        // much more standard and easier to write about.  These are applied to the viewCenter location after it has been developed,
        // as they represent axes on the landscape, rather than the INU (which is aligned to the aircraft)
        public int transformForward(double col, double row, ref double lon, ref double lat, ref double elev)
        {
            int retStatus = 1;
            if (!m_frameSet || !m_videoSet)
                return retStatus;

            // Start up with ptV pointing along positive Y within Arcade XYZ scene coordinates
            WKSPointZ ptV = new WKSPointZ();
            ptV.X = ptV.Z = 0.0;
            ptV.Y = 1.0;

            // Rotate that vector so that it points at ptVideo
            double pixX = col - m_col0;
            // Row is flipped so that pixY grows upward. This matches hAngle rotating about X,
            // where positive means looking up.
            double pixY = m_row0 - row;

            WKSPointZ ptVideo = new WKSPointZ();
            ptVideo.X = pixX; ptVideo.Y = pixY; ptVideo.Z = 0.0;
            // Undoes the camera roll in the image plane before pixel offsets are turned into
            // angles. transformInverse applies -m_relRotation at the end to invert this.
            xfUtils.rotateAboutZ(ref ptVideo, m_relRotation);
            pixX = ptVideo.X; pixY = ptVideo.Y;

            // Calculate the angular displacement of the pixel in question (within the video frame)
            double vAngle = pixX * m_calculatedHorizontalPixelSize;		// Horizontal component of the angle associated with this pixel
            double hAngle = pixY * m_calculatedVerticalPixelSize;		// Vertical component of angle

            double Hdenom = ((double)m_videoColumns) / 2.0 / Math.Tan(m_HorizontalFieldOfView / 2.0 * m_degToRad);
            double pixHangle = Math.Atan2(pixX, Hdenom);		// The pixHangle and pixVangle variables give the "true" angles in
            Hdenom = ((double)m_videoRows) / 2.0 / Math.Tan(m_VerticalFieldOfView / 2.0 * m_degToRad);
            double pixVangle = Math.Atan2(pixY, Hdenom);		// radians within the video frame

            // Rotations to get to the new azimuth and elevation
            xfUtils.rotateAboutX(ref ptV, hAngle);	// About X for Elevation
            xfUtils.rotateAboutZ(ref ptV, -vAngle);	// About Z for Cross Elevation

            // Now translate this vector in Arcade coordinates (aircraft-centered) to AC-relative coordinates.  We'll convert to
            // globe coordinates afterwards.
            xfUtils.rotateAboutX(ref ptV, m_relElev);		// Elevation up, positive to look up
            xfUtils.rotateAboutZ(ref ptV, -m_relAzimuth);		// Azimuth clockwise, positive to look right

            xfUtils.rotateAboutX(ref ptV, m_acPitch);		// Aircraft Pitch. For Arcade coordinates, +Roll tilts nose towards -Y (ground)
            xfUtils.rotateAboutY(ref ptV, m_acRoll);		// Aircraft Roll. For Arcade coordinates, +Roll tilts right wing towards +Z (sky)
            xfUtils.rotateAboutZ(ref ptV, -m_acHeading);	// Aircraft Heading. For Arcade coordinates, rotates clockwise (nose towards +X) around vertical axis
            // At this point, ptV represents the AC frame LOS from the center of the sensor towards the pixel in question

            xfUtils.VectorDirections(ptV, ref fwdLOSlongitude, ref fwdLOSdip);

            // Initial distance along the LOS from the aircraft down to the surface
            double stndoff = m_acAltitude - elevFromLonLat(m_acLon, m_acLat);
            if (fwdLOSdip < 0.0)
                stndoff = stndoff / Math.Sin(-fwdLOSdip * m_degToRad);	// Hypotenuse of DEM height and fwdLOS angle

            // Walk forward from the aircraft until we intersect the DEM
            return this.IntersectSurface(ptV, ref stndoff, ref lon, ref lat, ref elev);
        }

        // Create the relationship between the input lat/lon/elev and the frame
        // Small angle approximation (lat/lon/elev to col/row)
        public int transformInverse(double lon, double lat, double elev, ref double col, ref double row)
        {
            int retStatus = 1;
            col = 0.0;
            row = 0.0;
            if (!m_frameSet || !m_videoSet)
                return retStatus;

            WKSPointZ ptIn = new WKSPointZ();
            xfUtils.convertLonLatToECEF(lon, lat, elev, ref ptIn);
            // Moves the ground point into the aircraft-centred frame, so the vector below is the
            // line of sight from the sensor.
            ecefToAcCentric(ref ptIn);
            double x = ptIn.X;
            double y = ptIn.Y;
            double z = ptIn.Z;

            // A target at the sensor position gives len = 0, and then every component becomes NaN.
            double len = Math.Sqrt(x * x + y * y + z * z);
            WKSPointZ ptLos = new WKSPointZ();
            ptLos.X = x / len;
            ptLos.Y = y / len;
            ptLos.Z = z / len;
            double az = 0.0; double el = 0.0;
            xfUtils.VectorDirections(ptLos, ref az, ref el);
            // This overwrites the boresight look angles stored by setPlatform with the direction
            // to this target. The az wrap that follows happens after the assignment, so
            // m_lookAzimuth0 is not wrapped.
            m_lookAzimuth0 = 90.0 - az;
            if (az < 0.0) az = az + 360.0;
            m_lookElevation0 = el;

            // Rotate around Z to align to the heading

            xfUtils.rotateAboutZ(ref ptLos, m_acHeading);

            // Rotate around Y axis to align to roll (roll positive to tilt right wing down)

            xfUtils.rotateAboutY(ref ptLos, -m_acRoll);

            // Rotate around X axis to align to pitch (pitch positive to look down)

            xfUtils.rotateAboutX(ref ptLos, -m_acPitch);

            xfUtils.rotateAboutZ(ref ptLos, m_relAzimuth);
            xfUtils.rotateAboutX(ref ptLos, -m_relElev);

            // Rotating by the column angle brings the vector into the Y-Z plane. The row angle can
            // then be read directly. This is the reverse of the rotation order in
            // transformForward.
            double digitalTV_angle = Math.Atan2(ptLos.X, ptLos.Y) * m_radToDeg;		// Going to fold azimuth and elevation offset into the rotate
            xfUtils.rotateAboutZ(ref ptLos, digitalTV_angle);
            double digitalTV_angle02 = Math.Atan2(ptLos.Z, ptLos.Y) * m_radToDeg;

            // This is the same linear degrees-per-pixel model as the forward path, so a forward
            // and inverse round trip agrees near the centre.
            double pixColOff = digitalTV_angle / m_calculatedHorizontalPixelSize;
            double pixRowOff = digitalTV_angle02 / m_calculatedVerticalPixelSize;

            double Hdenom = 0.0; double Vdenom = 0.0;
            Hdenom = ((double)m_videoColumns) / 2.0 / Math.Tan(m_HorizontalFieldOfView / 2.0 * m_degToRad);
            Math.Tan(digitalTV_angle * m_degToRad);
            Vdenom = ((double)m_videoRows) / 2.0 / Math.Tan(m_VerticalFieldOfView / 2.0 * m_degToRad);
            Math.Tan(digitalTV_angle02 * m_degToRad);

            WKSPointZ ptN = new WKSPointZ();
            ptN.X = pixColOff;
            ptN.Y = pixRowOff;
            ptN.Z = 0.0;

            xfUtils.rotateAboutZ(ref ptN, -m_relRotation);
            pixColOff = ptN.X;
            pixRowOff = ptN.Y;

            col = m_col0 + pixColOff;
            row = m_row0 - pixRowOff;

            return 0;
        }

        /// <summary>
        /// Samples the ray at distance d1 from the sensor and reports the ground position and the
        /// height above the DEM there. A positive distAbove means the ray is still above the
        /// surface.
        /// </summary>
        private void EvaluateDistance(WKSPointZ viewLOS, double d1,
            ref double lon, ref double lat, ref double elev,
            ref double demElev, ref bool above, ref double distAbove)
        {
            WKSPointZ ptFromAC = new WKSPointZ();
            ptFromAC.X = viewLOS.X * d1;
            ptFromAC.Y = viewLOS.Y * d1;
            ptFromAC.Z = viewLOS.Z * d1;

            // Convert to geocentric coordinates and project the camera center to the surface.  Return
            // all possible information about the surface location and relationship to the camera and DEM.
            acCentricToEcef(ref ptFromAC);
            xfUtils.convertECEFtoLonLat(ptFromAC, ref lon, ref lat, ref elev);
            demElev = elevFromLonLat(lon, lat);
            // A point exactly at DEM height counts as not above, that is, as already hit.
            above = elev > demElev;
            distAbove = elev - demElev;
        }

        // Method (used by transformForward) to walk forward along the fixed LOS "viewLOS" from the sensor until the surface is intersected
        private int IntersectSurface(WKSPointZ viewLOS, ref double initialDistance,
            ref double outLon, ref double outLat, ref double outElev)
        {
            // Complicated issue of hitting surface out ahead, then diving below the surface and hitting it again on
            // the far side.

            // Unless the LOS points straight up, use the bracketing search.
            if (viewLOS.Z < 1.0)
                return this.IntersectSurface2(viewLOS, ref initialDistance, ref outLon, ref outLat, ref outElev);

            // We need to allow for the edge case where video aims above the horizon, in which case the distance
            // along viewLOS to intersect the earth is unbounded

            double[] dLon = new double[2], dLat = new double[2], dElev = new double[2], demElev = new double[2];
            bool[] above = new bool[2];
            double[] distAbove = new double[2];
            double dDistInc = initialDistance * .1;

            int ix;
            int niters = 10;

            double best_delta = 0.0, PrevDist = 0.0;
            // The first bracket runs from the sensor to 10 times the initial standoff.
            double highD = initialDistance * 10.0;

            for (ix = 0; ix < niters; ix++)
            {
                // Find the lat/lon/elevation of the ray projected to the current distance from the AC
                EvaluateDistance(viewLOS, PrevDist, ref dLon[0], ref dLat[0], ref dElev[0], ref demElev[0], ref above[0], ref distAbove[0]);
                EvaluateDistance(viewLOS, highD, ref dLon[1], ref dLat[1], ref dElev[1], ref demElev[1], ref above[1], ref distAbove[1]);

                // Search along high distance until we get above the surface
                if (ix == 0 && above[1])	// Missed -- went off into the air -- video center is pointing above the horizon
                    return 1;

                // We're now bracketing the first surface intersect point, so check and see what it is.
                // Bracket size is now dDistInc, so if (a)Case 1: Desired bracket has moved "small amount" from current one,
                // or (b)Case 2 we have a "small bracket", then we'll call it a hit.
                best_delta = distAbove[0] - distAbove[1];		// Height of end below start, less rel. tolerance
                // A crossing is accepted only when the near end is above and the far end is below.
                // It must also be within 20 m of height difference or span under 50 m of distance.
                if (above[0] && !above[1])	// Ending point != OK, don't take small steps.
                {
                    // There's enough "sag" in the surface to work off distances over 2 tolerance distances (some DEMs
                    // have surfaces that are non-monotonic over short distances, so we wait until end is within tolerance first)
                    if ((Math.Abs(best_delta) < 20.0) || (highD - PrevDist < 50.0))
                    {
                        // interpolate between the points to calculate where we intersected the ground
                        double fraction = distAbove[0] / best_delta;
                        outLon = dLon[0] + fraction * (dLon[1] - dLon[0]);
                        outLat = dLat[0] + fraction * (dLat[1] - dLat[0]);
                        // Elevation comes from the DEM rather than from the ray, so the output
                        // lies on the surface.
                        outElev = elevFromLonLat(outLon, outLat);
                        initialDistance = PrevDist + fraction * (highD - PrevDist);
                        return 0;
                    }
                }

                // If the ground happens to project on a straight line between sample points, then we'll start zeroing in on
                // it once both video corners are definitely above/below the surface.  Take bracket with the waypoint whose weighted
                // balance point is "most likely" (linearly) to be on the ground.
                // Start out increasing the search range by a factor of 3 (up to 10), and speed up the search once we get a bracket
                double waypoint = PrevDist + (highD - PrevDist) * (distAbove[0] / best_delta);
                dDistInc = Math.Max((highD - PrevDist) * 0.33, 20.0);

                PrevDist = waypoint - dDistInc;
                highD = waypoint + dDistInc;
            }
            // After 10 passes, the last bracket is still used if it straddles the surface.
            if (above[0] && !above[1])	// In case the whole search (maybe a very long distance) is between one of the T1 corners is below
            {			// the surface on the starting plane, yet the target point is above it.  Happens sometimes
                // interpolate between the points to calculate where we intersected the ground
                double fraction = distAbove[0] / best_delta;
                outLon = dLon[0] + fraction * (dLon[1] - dLon[0]);
                outLat = dLat[0] + fraction * (dLat[1] - dLat[0]);
                outElev = elevFromLonLat(outLon, outLat);
                initialDistance = PrevDist + fraction * (highD - PrevDist);
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Bracketing search along the ray. Steps of 10 times m_DemInterpolationInterval find an
        /// above/below pair, which is then refined with steps of m_DemInterpolationInterval. cnt
        /// caps the total number of DEM samples at niters.
        /// </summary>
        private int IntersectSurface2(WKSPointZ viewLOS, ref double initialDistance,
            ref double outLon, ref double outLat, ref double outElev)
        {
            // Assume the boresite of the frame is above the horizon and the video frame cuts somewhere through space.  We
            // are trying to identify the empty space (sky) bounding the portion of the video that is either on land or
            // water.  Test the boresite first to see if it's above the surface.  If not, reject the video frame as all
            // videos with significant sky will have the boresite above the horizon.
            double[] dLon = new double[2], dLat = new double[2], dElev = new double[2], demElev = new double[2];
            bool[] above = new bool[2];
            double[] distAbove = new double[2];

            int cnt = 0;
            // Should wind up with the edge of the flight path DEM tile either 333 us away from the aircraft, or 1333 miles away.  Adjust if
            // you expect your scenarios to take place in larger DEM's --- unlikely, since we should be restricting ourselves to places where we
            // are using maps at least for now.
            int niters = 20;

            // Rationale:  In a Snell's law refraction situation, the mirage is going to be above the surface (for upward travelling light)
            // and below the IFOV (for downward travelling light).  The upward light could be travelling up to a huge distance.  The
            // downward light won't go beyond the tile however, and won't go beyond a fairly modest distance as it has to retain enough
            // IFOV overlap with the above and below targets to be perceived as refracted.

            // To wit, the downward refraction will never extend past the limits of the active DEM file (or other sky evaluation
            // file the user specifies (more on that later, perhaps).

            // Search outward along the LOS until we get the site of first elevation where the video is pointing higher than the DEM.  At that
            // point, we will search backwards until we have an entirely non-intersecting video frame, then start stepping out in small increments

            double set_dist = initialDistance * 10.0;
            this.EvaluateDistance(viewLOS, set_dist,
                ref dLon[0], ref dLat[0], ref dElev[0], ref demElev[0], ref above[0], ref distAbove[0]);
            cnt++;
            if (above[0])
                return 1;					// Video pointing up off into space

            // Set up initial bracket plus or minus half the Dem interpolation interval
            double PtDist = 0.0;
            double PrevDist = 0.0;
            double incrementDist = m_DemInterpolationInterval * 10.0;
            // The first sample sits half a coarse step, 250 m with the default interval of 50,
            // before the estimated standoff.
            PtDist = initialDistance - incrementDist / 2.0;

            PrevDist = PtDist + incrementDist;
            this.EvaluateDistance(viewLOS, PtDist,
                ref dLon[0], ref dLat[0], ref dElev[0], ref demElev[0], ref above[0], ref distAbove[0]);
            cnt++;

            // Starting below the surface, the search steps back toward the sensor. Index 1 keeps
            // the last point found below, so the loop ends holding an above/below pair. This loop
            // does not count toward niters.
            if (!above[0])
            {
                // We need to back off.
                PrevDist = PtDist;
                dLon[1] = dLon[0]; dLat[1] = dLat[0]; dElev[1] = dElev[0]; demElev[1] = demElev[0];
                distAbove[1] = distAbove[0]; above[1] = above[0];
                while (!above[0])
                {
                    PtDist = PtDist - incrementDist;
                    this.EvaluateDistance(viewLOS, PtDist,
                        ref dLon[0], ref dLat[0], ref dElev[0], ref demElev[0], ref above[0], ref distAbove[0]);
                    cnt++;
                    if (!above[0])
                    {
                        dLon[1] = dLon[0]; dLat[1] = dLat[0]; dElev[1] = dElev[0]; demElev[1] = demElev[0];
                        distAbove[1] = distAbove[0]; above[1] = above[0];
                        PrevDist = PtDist;
                    }
                }
            }
            else
            {
                // Start out stepping outward
                above[1] = true;
                // Starting above the surface, the search steps outward. Index 0 keeps the last
                // point found above. If the ray never descends, this loop has no bound.
                while (above[1])
                {
                    PrevDist = PtDist + incrementDist;
                    this.EvaluateDistance(viewLOS, PrevDist,
                            ref dLon[1], ref dLat[1], ref dElev[1], ref demElev[1], ref above[1], ref distAbove[1]);
                    cnt++;

                    if (above[1])
                    {
                        dLon[0] = dLon[1]; dLat[0] = dLat[1]; dElev[0] = dElev[1]; demElev[0] = demElev[1];
                        distAbove[0] = distAbove[1]; above[0] = above[1];
                        PtDist = PrevDist;
                    }
                }
            }

            // At this point, for the specific case of shooting the camera into the ground, distAbove[0] > 0.0 and distAbove[1] < 0.0.
            // First guess is milestone 1.33 tolerance distances ("tenths") down from initial search
            incrementDist = m_DemInterpolationInterval;
            // Estimates where the crossing falls in the bracket, in tenths. 0 or 9 and above
            // trigger a one-step probe near that end, and otherwise a fine bracket is placed at
            // that tenth. Note that the index is in tenths while the step is a full interval.
            int dTenthsLikelyMatch = (int)(10.0 * distAbove[0] / (distAbove[0] - distAbove[1]));
            if (dTenthsLikelyMatch < 1)
            {
                PrevDist = PtDist + incrementDist;
                this.EvaluateDistance(viewLOS, PrevDist,
                                        ref dLon[1], ref dLat[1], ref dElev[1], ref demElev[1], ref above[1], ref distAbove[1]);
                cnt++;
            }
            else if (dTenthsLikelyMatch > 8)
            {
                PtDist = PrevDist - incrementDist;
                this.EvaluateDistance(viewLOS, PtDist,
                                    ref dLon[0], ref dLat[0], ref dElev[0], ref demElev[0], ref above[0], ref distAbove[0]);
                cnt++;
            }
            else
            {
                // Working off bracket previous-most-likely-match
                PtDist = PtDist + dTenthsLikelyMatch * incrementDist;
                PrevDist = PtDist + incrementDist;
                this.EvaluateDistance(viewLOS, PtDist,
                                    ref dLon[0], ref dLat[0], ref dElev[0], ref demElev[0], ref above[0], ref distAbove[0]);
                cnt++;
                this.EvaluateDistance(viewLOS, PrevDist,
                                    ref dLon[1], ref dLat[1], ref dElev[1], ref demElev[1], ref above[1], ref distAbove[1]);
                cnt++;

            }

            // Slides the fine bracket one interval at a time until index 0 is above and index 1 is
            // below, or the sample budget runs out.
            while ((!above[0] || above[1]) && (cnt < niters))
            {
                if (above[1])			// Toggle low and viewcenter
                {
                    dLon[0] = dLon[1]; dLat[0] = dLat[1]; dElev[0] = dElev[1]; demElev[0] = demElev[1];
                    distAbove[0] = distAbove[1]; above[0] = above[1];
                    PtDist = PrevDist;
                    PrevDist = PtDist + incrementDist;
                    this.EvaluateDistance(viewLOS, PrevDist,
                        ref dLon[1], ref dLat[1], ref dElev[1], ref demElev[1], ref above[1], ref distAbove[1]);
                    cnt++;
                }
                else
                {
                    dLon[1] = dLon[0]; dLat[1] = dLat[0]; dElev[1] = dElev[0]; demElev[1] = demElev[0];
                    distAbove[1] = distAbove[0]; above[1] = above[0];
                    PrevDist = PtDist;
                    PtDist = PrevDist - incrementDist;
                    this.EvaluateDistance(viewLOS, PtDist,
                        ref dLon[0], ref dLat[0], ref dElev[0], ref demElev[0], ref above[0], ref distAbove[0]);
                    cnt++;
                }
            }
            // Returns 1 whenever the samples do not form an above/below pair, whatever the count.
            // A valid bracket found on the last sample is accepted.
            if (!above[0] || above[1])			// Couldn't find a bracket, so give up and call it a day
                return 1;

            // Now that we know we have a bracket and one is above while the other is below, zero in on the surface to some tolerance.  Note that we are
            // guaranteed a bracket because of the way we found one.
            // Take the waypoint on line segment connecting ptLow and ptViewCenter that is most likely to the target point,
            // and then do a binary search.  First part of fraction is the distAbove[0] of ptLow
            double likely_match = distAbove[0] / (distAbove[0] - distAbove[1]);
            initialDistance = PtDist + likely_match * (PrevDist - PtDist);
            outLon = dLon[0] + likely_match * (dLon[1] - dLon[0]);
            outLat = dLat[0] + likely_match * (dLat[1] - dLat[0]);
            // Here the elevation is interpolated from the DEM values at the ends. The other search
            // looks it up at the interpolated point instead.
            outElev = demElev[0] + likely_match * (demElev[1] - demElev[0]);

            elevFromLonLat(outLon, outLat);		// Not really doing anything atm -- elevFromLonLat is just a dummy for now.
            return 0;
        }

        /// <summary>
        /// Builds rotations that carry ECEF into a frame centred on the aircraft. m_rotate1 about Z
        /// and m_rotate2 about X bring the aircraft's radial direction onto +Z, and m_ZOffset then
        /// moves the origin to the aircraft. ecef0 is computed but not used later.
        /// </summary>
        private void establishACRefSystem()
        {
            // 3 Rotations are required.  Order-independent when computing the rotation angles.
            WKSPointZ ecef0 = new WKSPointZ();
            WKSPointZ ptV = new WKSPointZ();

            xfUtils.convertLonLatToECEF(m_acLon, m_acLat, m_acAltitude, ref ptV);
            xfUtils.convertLonLatToECEF(m_acLon, m_acLat, 0.0, ref ecef0);
            double verticalAngle = 0.0;
            double azimuthAngle = 0.0;
            // Figure the az and dip
            xfUtils.VectorDirections(ptV, ref azimuthAngle, ref verticalAngle);

            // The rotation puts the aircraft meridian on -Y, so that after m_rotate2 the local
            // vertical lies along +Z.
            m_rotate1 = -90.0 - azimuthAngle;		// When this vector points north, the rotation is undone
            m_rotate2 = -90.0 + verticalAngle;		// When this vector points up, the rotation is undone

            xfUtils.rotateAboutZ(ref ptV, m_rotate1);
            xfUtils.rotateAboutX(ref ptV, m_rotate2);
            m_ZOffset = ptV.Z;

            xfUtils.rotateAboutZ(ref ecef0, m_rotate1);
            xfUtils.rotateAboutX(ref ecef0, m_rotate2);

            m_rotate3 = 0.0;

        }

        /// <summary>
        /// The order is rotate, rotate, translate, rotate. acCentricToEcef must apply the exact
        /// inverse in reverse order, or the forward and inverse transforms drift apart.
        /// </summary>
        private void ecefToAcCentric(ref WKSPointZ ptV)
        {
            xfUtils.rotateAboutZ(ref ptV, m_rotate1);
            xfUtils.rotateAboutX(ref ptV, m_rotate2);
            ptV.Z = ptV.Z - m_ZOffset;
            xfUtils.rotateAboutX(ref ptV, m_rotate3);
        }

        private void acCentricToEcef(ref WKSPointZ ptV)
        {
            xfUtils.rotateAboutX(ref ptV, -m_rotate3);
            ptV.Z = ptV.Z + m_ZOffset;
            xfUtils.rotateAboutX(ref ptV, -m_rotate2);
            xfUtils.rotateAboutZ(ref ptV, -m_rotate1);
        }

        /// <summary>
        /// Every lookup returns the single AverageElevation value, whatever the position. This
        /// makes the surface an offset ellipsoid, and it reads 0 until AverageElevation is set.
        /// </summary>
        public double elevFromLonLat(double longitude, double latitude)
        {
            return m_demAverageElevation;
        }

    }

}
