/*
 * Converts between geodetic longitude/latitude/height and Earth-centred Cartesian points on an
 * ellipsoid built from the semi-major axis and flattening written into each converter, and
 * supplies the vector and angle helpers that work on those points. The rotateAbout* methods turn a
 * WKSPointZ in place by an angle in degrees, and VectorDirections and VectorFromPolar translate
 * between vectors and horizontal/vertical angles. DistanceDirection and FindSecondPoint work on a
 * unit sphere with arc lengths in degrees, and FindIntersection runs a ray into the ellipsoid and
 * hands the hit point to convertECEFtoLonLat. No member keeps state, so calls may come in any
 * order.
 */
using System;
using System.Linq;

using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Functions
{
    public class VideoXformUtils
    {
        public VideoXformUtils()
        {
        }

        /// <summary>
        /// Unpacks the point into its three fields so the scalar overload below can write straight
        /// into them.
        /// </summary>
        public void convertLonLatToECEF(double lon, double lat, double elev, ref WKSPointZ ecef)
        {
            convertLonLatToECEF(lon, lat, elev, ref ecef.X, ref ecef.Y, ref ecef.Z);
        }

        public void convertECEFtoLonLat(WKSPointZ ecef, ref double lon, ref double lat, ref double elev)
        {
            convertECEFtoLonLat(ecef.X, ecef.Y, ecef.Z, ref lon, ref lat, ref elev);
        }

        public void convertLonLatToECEF(double lon, double lat, double elev,
            ref double x, ref double y, ref double z)
        {
            double semiMajorAxis = 6378137.0;
            double flattening = 0.00335281068118;

            // Atan(1)/45 is pi/180, so this is a degrees-to-radians factor.
            double degrees = Math.Atan(1.0) / 45.0;
            double esq = (2.0 - flattening) * flattening;
            // (1-f)^2 equals 1-e^2, the factor that shortens the polar component.
            double oneMinusEsq = (1.0 - flattening) * (1.0 - flattening);
            double phi = lat * degrees;
            double theta = lon * degrees;
            double s2l = Math.Sin(phi);
            // Prime-vertical radius of curvature. Example: at lat 0 the sine is 0, so rn equals
            // the semi-major axis, and lon 0, elev 0 give x = that axis, y = 0, z = 0.
            double rn = semiMajorAxis / Math.Sqrt(1.0 - esq * s2l * s2l);

            // The height is added to both radii after the ellipsoid factor is applied, so elev is
            // measured along the ellipsoid normal.
            double rx = rn * oneMinusEsq + elev;
            rn = rn + elev;

            double r = rn * Math.Cos(phi);
            y = r * Math.Sin(theta);
            x = r * Math.Cos(theta);
            z = rx * s2l;
        }

        public void convertECEFtoLonLat(double x, double y, double z,
            ref double lon, ref double lat, ref double elev)
        {
            double semiMajorAxis = 6378137.0;
            double flattening = 0.00335281068118;
            double radians = 45.0 / Math.Atan(1.0);

            double pi2 = Math.Atan(1.0) * 8.0;
            // Despite its name, this holds the semi-minor axis a*(1-f) in metres, not 1-e^2.
            double oneMinusEsq = semiMajorAxis * (1.0 - flattening);

            // The sign of the minor-axis term follows z, so points below the equator give a
            // negative latitude.
            if (z < 0.0)
                oneMinusEsq = -oneMinusEsq;

            // p is the distance from the polar axis; the whole latitude solution divides by a*p.
            double p = Math.Sqrt((x * x) + (y * y));

            //	Compute solution constants

            double oneBySquareEccentricity = semiMajorAxis * p;

            double q = (oneMinusEsq * z - (semiMajorAxis * semiMajorAxis - oneMinusEsq * oneMinusEsq)) /
            oneBySquareEccentricity;

            double r = (oneMinusEsq * z + (semiMajorAxis * semiMajorAxis - oneMinusEsq * oneMinusEsq)) /
            oneBySquareEccentricity;

            double s = (4.0 / 3.0) * (q * r + 1);

            //	Compute the cubed of the first solution to the cubic equation

            double t = 2.0 * (q * q - r * r);
            double solutionCubed = (s * s * s) + (t * t);
            double solutionSqrt = Math.Sqrt(solutionCubed);

            // Real cube-root form when the discriminant is non-negative, otherwise the
            // trigonometric form of the cubic's root.
            double u = solutionCubed >= 0.0 ?
                (Math.Pow(solutionSqrt - t, 1.0 / 3.0) - Math.Pow(solutionSqrt + t, 1.0 / 3.0)) :
                (2.0 * Math.Sqrt(-s) * Math.Cos(Math.Acos(t / (s * Math.Sqrt(-s))) / 3.0));

            // Swaps to a second root of the cubic when the first is small compared with |s|.
            if (u * u < Math.Abs(s))
            {
                //	Compute the second solution to the cubic equation

                u = -(u * u * u + 2.0 * t) / (3.0 * s);
            }

            //	Compute the quartic root from the third solution to the cubic
            //	equation

            double solutionD = (Math.Sqrt(q * q + u) + q) / 2.0;
            double solutionE = Math.Sqrt(solutionD * solutionD +
                (r - u * solutionD) / (2.0 * solutionD - q)) - solutionD;

            //	Compute the latitude

            double solutionPhi = Math.Atan(semiMajorAxis * (1.0 - solutionE * solutionE) /
            (2.0 * oneMinusEsq * solutionE));

            //	Compute the longitude

            double solutionTheta = Math.Atan2(y, x);

            // Atan2 gives (-pi, pi]; shifting into [0, 2pi) here and then wrapping below returns
            // longitude in (-180, 180]. Example: -90 degrees becomes 270 and then -90 again.
            if (solutionTheta < 0)
            {
                solutionTheta += pi2;
            }

            // Height is the offset from the surface point, projected on the normal at solutionPhi.
            elev = (p - semiMajorAxis * solutionE) * Math.Cos(solutionPhi) +
                (z - oneMinusEsq) * Math.Sin(solutionPhi);

            lat = solutionPhi * radians;
            lon = solutionTheta * radians;

            while (lon > 180.0)
                lon = lon - 360.0;
            while (lon <= -180.0)
                lon = lon + 360.0;

        }

        // 3D vector cross product
        public void VectorCross(ref double[] v1, ref double[] v2, ref double[] vResult)
        {
            // Each result entry is written before the next is read, so vResult must be a different
            // array from v1 and v2.
            vResult[0] = v1[1] * v2[2] - v1[2] * v2[1];
            vResult[1] = v1[2] * v2[0] - v1[0] * v2[2];
            vResult[2] = v1[0] * v2[1] - v1[1] * v2[0];
        }

        // Normalize a 3D vector
        public void VectorNormalize(ref double[] v1, ref double[] v2)
        {
            // A zero-length input gives a zero vector rather than dividing by zero. Example:
            // (3,4,0) gives (0.6,0.8,0). Writing v2 into the same array as v1 is fine because the
            // length is taken first.
            double denom = Math.Sqrt(v1[0] * v1[0] + v1[1] * v1[1] + v1[2] * v1[2]);
            if (denom > 0.0)
            {
                v2[0] = v1[0] / denom;
                v2[1] = v1[1] / denom;
                v2[2] = v1[2] / denom;
            }
            else
                v2[0] = v2[1] = v2[2] = 0.0;
        }

        // Calculate latitude and longitude with respect to globe north frame from an AC-relative vector
        public void VectorDirections(WKSPointZ v, ref double lon, ref double lat)
        {
            // Longitude is the angle from +X toward +Y in the XY plane and latitude is the
            // elevation above that plane. Example: (1,1,0) gives 45, 0. A vector with no
            // horizontal part, such as (0,0,1), returns 0, 0 and not 90.
            double denom = Math.Sqrt(v.X * v.X + v.Y * v.Y);
            double radToDeg = 180.0 / Math.PI;
            if (denom > 0.0)
            {
                lon = Math.Atan2(v.Y, v.X) * radToDeg;
                lat = Math.Atan2(v.Z, denom) * radToDeg;
            }
            else
                lon = lat = 0.0;
        }

        public void VectorFromPolar(double azimuth, double elev, ref WKSPointZ v)
        {
            double degToRad = Math.PI / 180.0;
            double E = Math.Sin(elev * degToRad);
            double F = Math.Cos(elev * degToRad);
            // Azimuth is clockwise from +Y, so 90-az turns it into a counterclockwise angle from
            // +X. Example: az 90, elev 0 gives (1,0,0); az 0 gives (0,1,0). The longitude
            // VectorDirections reads back from such a vector is 90-az.
            double theta = (90.0 - azimuth) * degToRad;
            double G = Math.Cos(theta) * F;
            double H = Math.Sin(theta) * F;
            v.X = G;
            v.Y = H;
            v.Z = E;
        }

        /// <summary>
        /// Same as the WKSPointZ overload but for a three-element array.
        /// </summary>
        public void VectorDirections(ref double[] v, ref double lon, ref double lat)
        {
            double denom = Math.Sqrt(v[0] * v[0] + v[1] * v[1]);
            double radToDeg = 45.0 / Math.Atan(1.0);
            if (denom > 0.0)
            {
                lon = Math.Atan2(v[1], v[0]) * radToDeg;
                lat = Math.Atan2(v[2], denom) * radToDeg;
            }
            else
                lon = lat = 0.0;
        }


        // Find intersection of vector passing through a given point, given a vector from that point, and a ground surface
        // allowing for an offset from the ground.
        public void FindIntersection(ref double[] vP, ref double[] vU3,
            double htAboveEllipsoid, ref double outLon, ref double outLat)
        {
            // First, build the ellipsoid from a planetary radius
            // We don't have a surface at the moment...
            double earthRadiusEquatorialSurface = 6378137.0 + htAboveEllipsoid;
            // Adding the height to both radii scales the ellipsoid outward by a constant amount
            // rather than offsetting along the normal.
            double earthRadiusPolarSufrace = 6356752.3 + htAboveEllipsoid;

            // Find the intersection on the elliptical surface
            // a,b,c also are scaling factors.
            double dDenom1 = earthRadiusEquatorialSurface * earthRadiusEquatorialSurface;
            double dDenom2 = earthRadiusPolarSufrace * earthRadiusPolarSufrace;
            double dRoot2, dRoot3, qa, qb, qc, x2;

            // Solving for sum of squares at the ellipsoid surface
            qa = (vU3[0] * vU3[0] + vU3[1] * vU3[1]) / dDenom1 + (vU3[2] * vU3[2]) / dDenom2;
            // qa, qb, qc are the coefficients of the quadratic in t for the point vP + t*vU3 lying
            // on the scaled ellipsoid. t is in units of the length of vU3.
            qb = 2.0 * ((vP[0] * vU3[0] + vP[1] * vU3[1]) / dDenom1 + (vP[2] * vU3[2]) / dDenom2);
            qc = (vP[0] * vP[0] + vP[1] * vP[1]) / dDenom1 + (vP[2] * vP[2]) / dDenom2 - 1;

            // Find the root of the quadratic
            dRoot2 = (Math.Sqrt(qb * qb - 4.0 * qa * qc) - qb) / (2.0 * qa);

            // The smaller root is the first crossing along the direction of vU3. If the ray
            // misses, the discriminant is negative and Math.Sqrt yields NaN, which flows into the
            // outputs.
            dRoot3 = (-Math.Sqrt(qb * qb - 4.0 * qa * qc) - qb) / (2.0 * qa);
            x2 = (double)Math.Min(dRoot2, dRoot3);

            double px = vP[0] + vU3[0] * x2;		// points on the touchdown 
            double py = vP[1] + vU3[1] * x2;
            double pz = vP[2] + vU3[2] * x2;

            double outElev = 0.0;
            convertECEFtoLonLat(px, py, pz, ref outLon, ref outLat, ref outElev);
        }


        /// <summary>
        /// Right-handed turn about X: rotating (0,1,0) by 90 gives (0,0,1). X is left unchanged.
        /// </summary>
        public void rotateAboutX(ref WKSPointZ point, double RotationDeg)
        {
            double RotationRad = RotationDeg * Math.PI / 180.0;
            double CosRot = Math.Cos(RotationRad);
            double SinRot = Math.Sin(RotationRad);

            double newY = point.Y * CosRot - point.Z * SinRot;
            double newZ = point.Y * SinRot + point.Z * CosRot;
            point.Y = newY;
            point.Z = newZ;
        }
        /// <summary>
        /// A positive angle carries +Z toward +X: (0,0,1) by 90 gives (1,0,0), and (1,0,0) by 90
        /// gives (0,0,-1).
        /// </summary>
        public void rotateAboutY(ref WKSPointZ point, double RotationDeg)
        {
            double RotationRad = RotationDeg * Math.PI / 180.0;
            double CosRot = Math.Cos(RotationRad);
            double SinRot = Math.Sin(RotationRad);

            double newX = point.X * CosRot + point.Z * SinRot;
            double newZ = -point.X * SinRot + point.Z * CosRot;
            point.X = newX;
            point.Z = newZ;
        }
        /// <summary>
        /// Right-handed turn about Z: (1,0,0) by 90 gives (0,1,0). Z is left unchanged.
        /// </summary>
        public void rotateAboutZ(ref WKSPointZ point, double RotationDeg)
        {
            double RotationRad = RotationDeg * Math.PI / 180.0;
            double CosRot = Math.Cos(RotationRad);
            double SinRot = Math.Sin(RotationRad);

            double newX = point.X * CosRot - point.Y * SinRot;
            double newY = point.X * SinRot + point.Y * CosRot;
            point.X = newX;
            point.Y = newY;
        }

        /// <summary>
        /// Works on a unit sphere. The returned distance is the central angle in degrees, not a
        /// length, and the bearing is clockwise from north in [0, 360).
        /// </summary>
        public void DistanceDirection(double lon1, double lat1, double lon2, double lat2,
            ref double bearing, ref double distance)
        {
            double theta, phi1, phi2, h, A, radToDeg;
            double degToRad = 0.0174532925199433;
            radToDeg = 1.0 / degToRad;
            theta = (lon2 - lon1) * degToRad;

            // Wrapping the longitude difference into [-pi, pi] picks the shorter way around and
            // decides east or west further down.
            while (theta > Math.PI)
                theta = theta - 2.0 * Math.PI;
            while (theta < -Math.PI)
                theta = theta + 2.0 * Math.PI;

            double absTheta = Math.Abs(theta);
            // Colatitudes, measured from the north pole, feed the spherical law of cosines.
            phi2 = (90.0 - lat2) * degToRad;
            phi1 = (90.0 - lat1) * degToRad;
            double xyz = Math.Cos(phi2) * Math.Cos(phi1) + Math.Sin(phi1) * Math.Sin(phi2) * Math.Cos(absTheta);
            // Clamping keeps rounding from pushing the Acos argument outside [-1, 1].
            xyz = Math.Min(Math.Max(xyz, -1.0), 1.0);

            h = Math.Acos(xyz);

            // Angle at the first point between north and the arc. Example: (0,0) to (90,0) gives h
            // = 90 degrees and sinValue 0, so the bearing is 90 and the distance 90; with lon2 =
            // -90, theta < 0 turns this into 270.
            double sinValue = (Math.Cos(phi2) - Math.Cos(h) * Math.Cos(phi1)) / (Math.Sin(h) * Math.Sin(phi1));
            sinValue = Math.Min(Math.Max(sinValue, -1.0), 1.0);
            A = Math.Acos(sinValue);

            // Acos only returns 0..pi, so westward targets are mirrored into the 180..360 range.
            if (theta < 0.0)
                A = 2.0 * Math.PI - A;

            bearing = A * radToDeg;
            if (bearing >= 360.0)
                bearing = bearing - 360.0;
            if (bearing < 0.0)
                bearing = bearing + 360.0;
            distance = h * radToDeg;

        }

        /// <summary>
        /// Inverse of DistanceDirection: distance is an arc in degrees. Example: from (0,0) with
        /// bearing 90 and distance 90, h and B both come out as 90 degrees, giving (90,0).
        /// </summary>
        public void FindSecondPoint(double lon1, double lat1, double bearing, double distance, ref double lon2, ref double lat2)
        {
            // Initialize lon2, lat2 and have a "quick out" if the nominal input distance is essentially zero
            lon2 = lon1;
            lat2 = lat1;
            // Very short arcs return the start point, which also avoids dividing by a near-zero
            // sin(h) below.
            if (distance < 0.00001)
                return;

            double degToRad = Math.PI / 180.0;
            double radToDeg = 180.0 / Math.PI;
            double brng = bearing;
            while (brng < 0.0)
                brng = brng + 360.0;
            while (brng > 360.0)
                brng = brng - 360.0;

            double A = brng * degToRad;
            if (A > Math.PI)
                A = A - 2.0 * Math.PI;

            // h is hypotenuse of spherical right triangle formed
            // by the great circle arc
            // B is the angle from north
            // phi1 is the polar angle (arcsec 90-lat) of the starting pt.

            double dist1 = distance * degToRad;
            double phi1;
            phi1 = (90 - lat1) * degToRad;

            double sinValue = Math.Cos(A) * Math.Sin(dist1) * Math.Sin(phi1) + Math.Cos(dist1) * Math.Cos(phi1);
            sinValue = Math.Min(Math.Max(sinValue, -1.0), 1.0);

            // h is the destination's colatitude, so latitude is 90 - h at the end.
            double h = Math.Acos(sinValue);

            sinValue = (Math.Cos(dist1) - Math.Cos(h) * Math.Cos(phi1)) / (Math.Sin(phi1) * Math.Sin(h));
            sinValue = Math.Min(Math.Max(sinValue, -1.0), 1.0);
            // B is the longitude change; Acos gives only its size, and bearings past 180 make it
            // westward.
            double B = Math.Acos(sinValue);

            if (brng > 180.0) B = -B;

            lon2 = lon1 + B * radToDeg;
            if (lon2 >= 180.0)
                lon2 = lon2 - 360.0;
            if (lon2 < -180.0)
                lon2 = lon2 + 360.0;

            lat2 = 90.0 - h * radToDeg;

        }

        public double ellipsoidRadius(double latitudeInDegrees)
        {
            // Fit latitude as an offset of a spheroid, and carry to about 7 digits of accuracy.
            // This is a non-linear least squares minimization fit, fit to latitudes up to 45 degrees
            // Because use of this function is for "straighter" terrain, we'll accept it as an approximation for the purposes here.
            double[] coef = new double[8];
            coef[0] = 6.37813696578122E+6;
            coef[1] = -0.515533620534484;
            coef[2] = -6.35499271697138;
            coef[3] = -7.1262865440064E-3;
            coef[4] = 8.59397897429701E-4;
            coef[5] = -3.26240888383834E-6;
            coef[6] = -3.36871155631821E-9;
            coef[7] = 0.0;

            // Latitudes outside +-90 return 0 instead of a radius.
            if (latitudeInDegrees > 90.0 || latitudeInDegrees < -90.0)
                return 0.0;

            // The absolute value makes the result the same for north and south latitudes; with
            // coef[7] zero the polynomial is effectively of degree six.
            double lat = Math.Abs(latitudeInDegrees);
            double lat2 = lat * lat;
            double lat3 = lat2 * lat;
            double lat4 = lat3 * lat;
            double lat5 = lat4 * lat;
            double lat6 = lat5 * lat;
            double lat7 = lat6 * lat;

            return coef[0] + coef[1] * lat + coef[2] * lat2 + coef[3] * lat3 + coef[4] * lat4 + coef[5] * lat5 + coef[6] * lat6 + coef[7] * lat7;
        }

    }

}
