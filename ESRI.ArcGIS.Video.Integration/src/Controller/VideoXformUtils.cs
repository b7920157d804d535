/*
 * Geodetic and vector helpers behind the video frame transform. They convert between
 * longitude/latitude/height and Earth-centred Cartesian coordinates on an ellipsoid, and rotate
 * points about fixed axes. They also turn vectors into azimuth/elevation pairs and back, and
 * provide spherical distance/bearing routines that step from a frame centre to a pixel direction
 * and back again. FindIntersection ties several of these together: it intersects a sensor ray with
 * a raised ellipsoid and hands the hit point to ConvertECEFtoLonLat. The class holds no state, and
 * angles passed in or returned are in degrees.
 */
using System;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    public class VideoXformUtils
    {
        public VideoXformUtils()
        {

        }

        public void ConvertLonLatToECEF(double lon, double lat, double elev, ref WKSPointZ ecef)
        {
            // Passing the struct's fields by ref lets the six-value overload write straight into
            // the caller's point.
            ConvertLonLatToECEF(lon, lat, elev, ref ecef.X, ref ecef.Y, ref ecef.Z);
        }

        public void ConvertECEFtoLonLat(WKSPointZ ecef, ref double lon, ref double lat, ref double elev)
        {
            ConvertECEFtoLonLat(ecef.X, ecef.Y, ecef.Z, ref lon, ref lat, ref elev);
        }

        /// <summary>
        /// Uses the prime-vertical radius Rew = a/sqrt(1 - e2·sin²lat) for x and y, and Rew·(1 -
        /// e2) for z, with the height added to each separately; for example lon 0, lat 0, elev 0
        /// gives x = a, y = 0, z = 0.
        /// </summary>
        public void ConvertLonLatToECEF(double lon, double lat, double elev, ref double x, ref double y, ref double z)
        {
            double a = 6378137.0;
            double f = 0.00335281068118;
            // atan(1) is π/4, so dividing by 45 gives π/180 per degree.
            double Deg2Rad = Math.Atan(1) / 45.0;

            // e2 = (2 - f)·f is the squared eccentricity, and c2 = (1 - f)² equals 1 - e2, the
            // factor that shortens the polar radius.
            double e2 = (2.0 - f) * f;
            double c2 = (1.0 - f) * (1.0 - f);

            var latRadian = lat * Deg2Rad;
            var lonRadian = lon * Deg2Rad;
            double sLat, sLon;
            double Rew;
            double Rph;

            sLat = Math.Sin(latRadian);
            sLon = Math.Sin(lonRadian);
            Rew = a/Math.Sqrt(1.0 - e2*sLat*sLat);
            Rph = Rew*c2;
            Rew = Rew + elev;
            Rph = Rph + elev;

            x = Rew*Math.Cos(latRadian)*Math.Cos(lonRadian);
            y = Rew*Math.Cos(latRadian)*sLon;
            z = Rph*sLat;
        }

        /// <summary>
        /// Closed-form inverse of ConvertLonLatToECEF: c and d feed a cubic in v (coefficients p
        /// and q), whose root gives t, from which latitude and height follow.
        /// </summary>
        public void ConvertECEFtoLonLat(double x, double y, double z, ref double lon, ref double lat, ref double elev)
        {
            double a = 6378137.0;
            double f = 0.00335281068118;
            double b = a *(1.0 - f);

            double Rad2Deg = 45.0 / Math.Atan(1);
            double pi = Math.Atan(1) * 8;

            double r = Math.Sqrt(x*x + y*y);

            //signed semi-minor axis
            double invAspRat = b;

            // The semi-minor axis takes the sign of z so the same formulas serve points below the
            // equator.
            if(z < 0.0) 
            { 
                invAspRat = -invAspRat; 
            }

            double c = (invAspRat * z - (a*a - invAspRat*invAspRat)) / (a * r);
            double d = (invAspRat * z + (a*a - invAspRat*invAspRat)) / (a * r);

            double p = (c * d + 1.0) * (4.0 / 3.0);
            double q = 2.0 * (c * c - d * d);

            double u = (p * p * p + q * q);
            double v;

            // A non-negative u admits the cube-root form of the cubic's root; a negative u (only
            // possible with p < 0) uses the trigonometric form instead.
            if(u >= 0) 
            {
                v = (Math.Pow(Math.Sqrt(p * p * p + q * q) - q, 1.0 / 3.0) - Math.Pow(Math.Sqrt(p * p * p + q * q) + q, 1.0 / 3.0));
            }
            else
            {
                v = 2.0 * Math.Sqrt(-p) * Math.Cos(Math.Acos(q / (p * Math.Sqrt(-p))) / 3.0);
            }

            // Recomputes v from the cubic v³ + 3pv + 2q = 0 solved for its linear term, applied
            // only when v² is smaller than |p|.
            if(v * v < Math.Abs(p))
            {
                v = - (v * v * v + 2.0 * q) / (3.0 * p);
            }

            double g = (Math.Sqrt(c * c + v) + c) / 2.0;
            double t = Math.Sqrt(g * g + (d - v * g) / (2.0 * g - c)) - g;

            double sLat = Math.Atan((a * (1.0 - t * t)) / (2.0 * invAspRat * t));
            double sLon = Math.Atan2(y, x);

            //keep the longitude angle positive
            if(sLon < 0.0) 
            { 
                sLon += pi; 
            }

            // Height is measured along the surface normal at the computed latitude.
            elev = (r - a * t) * Math.Cos(sLat) + (z - invAspRat) * Math.Sin(sLat);

            lat = sLat * Rad2Deg;
            lon = sLon * Rad2Deg;
            while(lon > 180) { lon = lon - 360; }
            while(lon <= -180) { lon = lon + 360; }
        }

        //The vector cross routine.
        public void VectorCross(ref double[] v1, ref double[] v2, ref double[] vResult)
        {
            // vResult must be a different array from v1 and v2, because vResult[0] and vResult[1]
            // are written before later lines read v1 and v2 again.
            vResult[0] = v1[1] * v2[2] - v1[2] * v2[1];
            vResult[1] = v1[2] * v2[0] - v1[0] * v2[2];
            vResult[2] = v1[0] * v2[1] - v1[1] * v2[0];
        }

        //The vector normailze routine.
        public void VectorNormalize(ref double[] v1, ref double[] v2)
        {
            double mag = Math.Sqrt(v1[0] * v1[0] + v1[1] * v1[1] + v1[2] * v1[2]);

            // A zero-length input yields the zero vector instead of dividing by zero; because mag
            // is computed first, v2 may be the same array as v1.
            if (mag > 0)
            {
                v2[0] = v1[0]/mag;
                v2[1] = v1[1]/mag;
                v2[2] = v1[2]/mag;
            }
            else
            {
                v2[0] = v2[1] = v2[2] = 0.0;
            }
        }

        /// <summary>
        /// lon is measured from +X toward +Y and lat above the X-Y plane; e.g. (1, 1, 0) gives 45
        /// and 0, while a vector along ±Z has hyp 0 and reports 0, 0.
        /// </summary>
        public void VectorDirections(WKSPointZ v, ref double lon, ref double lat)
        {
            double hyp = Math.Sqrt(v.X * v.X + v.Y * v.Y);
            double pi = 180.0 / Math.PI;

            if (hyp > 0)
            {
                lon = Math.Atan2(v.Y, v.X) * pi;
                lat = Math.Atan2(v.Z, hyp) * pi;
            }
            else
            {
                lon = lat = 0.0;
            }
        }

        //VectorFromPolar for WKSPointZ.
        public void VectorFromPolar(double azimuth, double elev, ref WKSPointZ v)
        {
            // Azimuth is taken clockwise from +Y, so 90 - azimuth converts it to an angle from +X;
            // az 0, elev 0 gives the unit vector (0, 1, 0).
            double degToRad = Math.Atan(1) / 45.0;
            double sinElev = Math.Sin(elev * degToRad);
            double cosElev = Math.Cos(elev * degToRad);
            double true_az = (90.0 - azimuth) * degToRad;
            double cosAz = Math.Cos(true_az) * cosElev;
            double sinAz = Math.Sin(true_az) * cosElev;

            v.X = cosAz;
            v.Y = sinAz;
            v.Z = sinElev;
        }

        public void VectorDirections(ref double[] v, ref double lon, ref double lat)
        {
            double hyp = Math.Sqrt(v[0] * v[0] + v[1] * v[1]);
            // Same as the WKSPointZ overload; 45/atan(1) is 180/π.
            double pi = 45.0 / (Math.Atan(1));

            if (hyp > 0.0)
            {
                lon = Math.Atan2(v[1], v[0]) * pi;
                lat = Math.Atan2(v[2], hyp) * pi;
            }
            else
            {
                lon = lat = 0.0;
            }
        }

        /*
          Intersect the ray g' = p + g*alpha, starting at the sensor position p along
          the look vector g, with the ellipsoid raised by the given height and
          return the longitude and latitude of the intersection.
        */
        public void FindIntersection(ref double[] vP, ref double[] vU3, double htAboveEllipsoid, ref double outLon, ref double outLat)
        {
            // Both radii grow by the same height, so the ray meets a surface lifted uniformly
            // above the ellipsoid.
            double a = 6378137.0 + htAboveEllipsoid;
            double b = 6356752.3 + htAboveEllipsoid;

            double aSq = a * a;
            double bSq = b * b;

            //Quadratic coefficients of the ray/ellipsoid intersection
            var d = (vU3[0] * vU3[0] + vU3[1] * vU3[1]) / aSq + vU3[2] * vU3[2] / bSq;
            var e = 2.0 * ((vP[0] * vU3[0] + vP[1] * vU3[1]) / aSq + vP[2] * vU3[2] / bSq);
            var f = ((vP[0] * vP[0] + vP[1] * vP[1]) / aSq + vP[2] * vP[2] / bSq) - 1.0;

            // Roots of d·λ² + e·λ + f = 0, where λ scales vU3 as given, so vU3 need not be unit
            // length; if the ray misses, the negative discriminant makes Math.Sqrt return NaN and
            // both roots NaN.
            var testLambda = (Math.Sqrt(e * e - 4.0 * d * f) - e) / (2.0 * d);
            var testLambda1 = (-Math.Sqrt(e * e - 4.0 * d * f) - e) / (2.0 * d);


            //Use the nearer of the two intersections
            double foundLambda = Math.Min(testLambda, testLambda1);

            double x1 = vP[0] + vU3[0] * foundLambda;
            double y1 = vP[1] + vU3[1] * foundLambda;
            double z1 = vP[2] + vU3[2] * foundLambda;

            double outLon0 = 0.0;
            double outLat0 = 0.0;
            double a0 = 0.0;
            // The height from the conversion is dropped; callers already know the height they
            // asked for.
            ConvertECEFtoLonLat(x1, y1, z1, ref outLon0, ref outLat0, ref a0);

            outLon = outLon0;
            outLat = outLat0;
       }

        /// <summary>
        /// Turns +Y toward +Z: 90° maps (0, 1, 0) to (0, 0, 1). Callers chain these rotations, and
        /// their order matters because rotations about different axes do not commute.
        /// </summary>
        public void RotateAboutX(ref WKSPointZ point, double RotationDeg)
        {
            var radDeg = RotationDeg * Math.PI / 180.0;
            var cos = Math.Cos(radDeg);
            var sin = Math.Sin(radDeg);

            var x = point.Y * cos - point.Z * sin;
            var z = point.Y * sin + point.Z * cos;

            point.Y = x;
            point.Z = z;
        }

        /// <summary>
        /// Turns +Z toward +X: 90° maps (1, 0, 0) to (0, 0, -1).
        /// </summary>
        public void RotateAboutY(ref WKSPointZ point, double RotationDeg)
        {
            var radDeg = RotationDeg * Math.PI / 180.0;
            var cos = Math.Cos(radDeg);
            var sin = Math.Sin(radDeg);

            var x = point.X * cos + point.Z * sin;
            var z = -point.X * sin + point.Z * cos;

            point.X = x;
            point.Z = z;
        }

        /// <summary>
        /// Turns +X toward +Y: 90° maps (1, 0, 0) to (0, 1, 0).
        /// </summary>
        public void RotateAboutZ(ref WKSPointZ point, double RotationDeg)
        {
            var radDeg = RotationDeg * Math.PI / 180.0;
            var cos = Math.Cos(radDeg);
            var sin = Math.Sin(radDeg);

            var x = point.X * cos - point.Y * sin;
            var y = point.X * sin + point.Y * cos;

            point.X = x;
            point.Y = y;
        }

        //This is the distance direction.
        public void DistanceDirection(double lon1, double lat1, double lon2, double lat2, ref double bearing, ref double distance)
        {
            // Treats the angle pairs as points on a unit sphere and returns the bearing and the
            // arc length in degrees; e.g. (0, 0) to (90, 0) gives bearing 90 and distance 90.
            // Coincident points put Sin(A) = 0 in the divisor below, so callers handle that case
            // themselves.
            double theta;
            double c, b, a, A;
            double dtr = 0.017453292519943295; // 1.0 / rtd;
            var rtd = 1.0 / dtr;
            a = (lon2 - lon1) * dtr;
            // The longitude difference is folded into [-π, π], so its sign says whether the second
            // point lies east or west.
            while (a > Math.PI)  { a = a - 2.0 * Math.PI; }
            while (a < -Math.PI) { a = a + 2.0 * Math.PI; }
            double absA = Math.Abs(a);
            /* convert angles from degrees to radians */
            c = (90.0 - lat2) * dtr;
            b = (90.0 - lat1) * dtr;


            double cosA = Math.Cos(c) * Math.Cos(b) + Math.Sin(b) * Math.Sin(c) * Math.Cos(absA);

            // Rounding can push the cosine slightly past ±1, where Math.Acos would return NaN.
            cosA = Math.Min(Math.Max(cosA, -1), 1);

            A = Math.Acos(cosA);

            /* find the bearing of the second point from the first */
            var arg = ((Math.Cos(c) - Math.Cos(A) * Math.Cos(b)) / (Math.Sin(A) * Math.Sin(b)));
            arg = Math.Min(Math.Max(arg, -1), 1);

            theta = Math.Acos(arg);

            // Acos only yields 0..π, so a westward point is reflected to 2π - theta.
            if (a < 0)
            {
                theta = 2.0 * Math.PI - theta;
            }
            bearing = theta * rtd;

            while (bearing >= 360) { bearing = bearing - 360; }
            while (bearing < 0  ) { bearing = bearing + 360; }

            distance = A * rtd;
        }

        //This is the find second point.  It takes a location and finds a distance.
        public void FindSecondPoint(double lon1, double lat1, double bearing, double distance, ref double lon2, ref double lat2)
        {
            double dtr = Math.Atan(1) / 45.0;

            lon2 = lon1;
            lat2 = lat1;

            // Below this distance the start point is returned unchanged.
            if (distance < .00001) { return; }

            double rtd = 1.0 / dtr;

            while (bearing < 0)    { bearing = bearing + 360.0; }
            while (bearing > 360) { bearing = bearing - 360.0; }

            var bearingR = bearing * dtr;
            var bearingR1 = bearingR;
            if (bearingR > Math.PI)
            {
                bearingR1 = bearingR1 - 2.0 * Math.PI;
            }

            var distanceR = distance * dtr;

            var a = (90.0 - lat1) * dtr;

            // Spherical law of cosines for the target's colatitude A; with lon 0, lat 0, bearing
            // 90, distance 90 it gives A = π/2 and b = π/2, i.e. (90, 0), which reverses the
            // DistanceDirection example.
            var cosA = Math.Cos(bearingR1) * Math.Sin(distanceR) * Math.Sin(a) +
                           Math.Cos(distanceR) * Math.Cos(a);

            cosA = Math.Min(Math.Max(cosA, -1), 1);

            var A = Math.Acos(cosA);

            var b1 = (Math.Cos(distanceR) - Math.Cos(A) * Math.Cos(a)) / (Math.Sin(a) * Math.Sin(A));

            b1 = Math.Min(Math.Max(b1, -1), 1);

            var b = Math.Acos(b1);

            // Bearings past 180 head west, so the longitude offset is negated.
            if (bearing > 180.0)
            {
                b = -b;
            }
            lon2 = lon1 + b * rtd;
            if (lon2 >= 180.0) { lon2 = lon2 - 360.0; }
            if (lon2 < -180.0) { lon2 = lon2 + 360.0; }

            lat2 = 90.0 - A * rtd;
        }

        // function to estismate radius as function of latitude, NOTE that lat must be +- 90 degs
        public double EllipsoidRadius(double latitudeInDegrees)
        {
            // Polynomial in |latitude| up to the seventh power (the last coefficient is zero), so
            // north and south give the same radius; latitude 0 returns coeff[0].
            double[] coeff = new Double[8];

            //polynomial coefficients
            coeff[0] = 6378136.9657812197;
            coeff[1] = -0.51553362053448408;
            coeff[2] = -6.3549927169713775;
            coeff[3] = -0.0071262865440064014;
            coeff[4] = 0.00085939789742970139;
            coeff[5] = -0.0000032624088838383441;
            coeff[6] = -0.0000000033687115563182133;
            coeff[7] = 0.0;

            // Latitudes outside ±90 return 0 rather than a radius.
            if (latitudeInDegrees > 90.0 || latitudeInDegrees < -90)
            {
                return 0.0;
            }
            var lat = Math.Abs(latitudeInDegrees);
            var lat2 = lat * lat;
            var lat3 = lat2 * lat;
            var lat4 = lat3 * lat;
            var lat5 = lat4 * lat;
            var lat6 = lat5 * lat;
            var lat7 = lat6 * lat;

            return coeff[0] + coeff[1] * lat + coeff[2] * lat2 + coeff[3] * lat3 + coeff[4] * lat4 + coeff[5] * lat5 +
                   coeff[6] * lat6 + coeff[7] * lat7;
        }
    }
}
