using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    /// <summary>
    /// This code is based on the Computer Graphics Metafile Standard derived from ISO Standard 8632.
    /// Please refer to the standard for detailed information on the structure of a CGM file.
    /// https://en.wikipedia.org/wiki/Computer_Graphics_Metafile
    /// </summary>
    internal class CGMParser : IndexOfNames<INamed>
    {
        //////////////////////////////////////////////////////////////////////////////////////
        // sub-classes
        //////////////////////////////////////////////////////////////////////////////////////
        #region CGMConfigStructs
        private struct CGMParamCfg
        {
            public string name;
            public CGMParamType type;
            public CGMParamCfg(string nm, CGMParamType tp)
            {
                name = nm;
                type = tp;
            }
        }
        private struct CGMClassCfg
        {
            public string name;
            public int clsid;
            public CGMParamCfg[] parameters;
            public CGMClassCfg(string nm, int cid, CGMParamCfg[] cfg)
            {
                name = nm;
                clsid = cid;
                parameters = cfg;
            }
        }
        private struct CGMElemCfg
        {
            public string name;
            public CGMElementID elem;
            public CGMClassCfg[] classes;

            public CGMElemCfg(string nm, CGMElementID elm, CGMClassCfg[] cfg)
            {
                name = nm;
                elem = elm;
                classes = cfg;
            }
        }
        #endregion // CGMConfigStructs
        ///////////////////////////////////////////////////////////////////////////////////
        // CGMParameter
        ///////////////////////////////////////////////////////////////////////////////////
        #region CGMParameter

        /// <summary>
        /// Internal CGM Parameter construction
        /// </summary>
        private interface ICGMParameterIntern : IParameter, INamed
        {
            CGMParamType Type { get; }
        }
        private enum CGMParamType : int
        {
            CGM_PARMT_BYTE_ACTUAL = 0,
            CGM_PARMT_SHORT_ACTUAL,
            CGM_PARMT_INTEGER_PREC,
            CGM_PARMT_DOUBLE_PREC,
            CGM_PARMT_VDC,
            CGM_PARMT_COLOR,
            CGM_PARMT_LENGTH,
            CGM_PARMT_SIZE,
            CGM_PARMT_INDEX,
            CGM_PARMT_LOOKUP,
            CGM_PARMT_STRING,
            CGM_PARMT_REPEAT_BEGIN,
            CGM_PARMT_REPEAT_END
        } //CGMParamType {
        /// <summary>
        /// Base parameter class 
        /// </summary>
        private abstract class CGMParameter : ICGMParameterIntern
        {
            public CGMParamCfg config;
            public CGMClass owner;

            public string name;

            /// <summary>
            /// value property abstraction
            /// </summary>
            public abstract object Value { get; set; }
            /// <summary>
            /// parameter covnert function from byte[]
            /// </summary>
            /// <param name="toParse">byte stream to be converted</param>
            public abstract void Parse(byte[] toParse);

            public CGMParameter(CGMParamCfg cfg, CGMClass cls)
            {
                config = cfg;
                owner = cls;
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Name property evaluates parameters such as $(n) <para />
            /// and lookup names to produce a descriptive string while debugging
            /// </summary>
            public string Name
            {
                get
                {
                    if (name == null)
                    {
                        string tname = config.name;
                        if (tname.Contains("$(n)"))
                        {
                            int offset = owner.ParamIndex(this);
                            name = tname.Replace("$(n)", offset.ToString());
                        }
                        else if (tname.Contains("$(") && tname.Contains(")"))
                        {
                            string[] splitter = { "$(", ")" };
                            string[] tokens = tname.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                            var found = owner.owner.owner[tokens[1]];
                            if (found != null)
                            {
                                for (int i = 0; i < tokens.Length; i++)
                                {
                                    if (i == 1)
                                    {
                                        IParameter param = found as IParameter;
                                        name += param.Value.ToString();
                                    }
                                    else
                                    {
                                        name += tokens[i];
                                    }
                                }
                            }
                            else
                            {
                                // failed to lookup
                                return tname;
                            }

                        }
                        else
                        {
                            name = tname;
                        }

                    }

                    return name;
                }
            }
            public CGMParamType Type
            {
                get
                {
                    return config.type;
                }
            }

        } //CGMParameter
        /// <summary>
        /// Templatized type parameters
        /// </summary>
        private class CGMTypedParameter<T> : CGMParameter
        {
            protected T val;
            public CGMTypedParameter(CGMParamCfg cfg, CGMClass cls)
                : base(cfg, cls)
            { }
            public CGMTypedParameter(CGMParamCfg cfg, CGMClass cls, object tval)
                : this(cfg, cls)
            {
                Value = tval;
            }

            public override object Value
            {
                get { return val; }
                set
                {
                    val = (T)Convert.ChangeType(value, val.GetType());
                }
            }
            public override void Parse(byte[] toParse)
            {
                if (typeof(T) == typeof(byte))
                {
                    val = (T)(object)toParse[0];
                }
                if (typeof(T) == typeof(UInt16))
                {
                    val = (T)(object)BitConverter.ToUInt16(toParse, 0);
                }
                if (typeof(T) == typeof(UInt32))
                {
                    val = (T)(object)BitConverter.ToUInt32(toParse.Concat(new byte[4 - toParse.Length]).ToArray(), 0);
                }
                if (typeof(T) == typeof(float))
                {
                    val = (T)(object)BitConverter.ToSingle(toParse, 0);
                }
                if (typeof(T) == typeof(double))
                {
                    val = (T)(object)BitConverter.ToDouble(toParse, 0);
                }
            }



        } //CGMTypedParameter
        /// <summary>
        /// Floating point fixed precision (decimal)
        /// </summary>
        private class CGMFixedPrecision<T> : CGMTypedParameter<T>
        {
            public CGMFixedPrecision(CGMParamCfg cfg, CGMClass cls) : base(cfg, cls) { }
            public CGMFixedPrecision(CGMParamCfg cfg, CGMClass cls, object tval) : this(cfg, cls)
            {
                Value = tval;
            }
            public override void Parse(byte[] toParse)
            {
                if (typeof(T) == typeof(float))
                {
                    byte[] whole = toParse.Take(2).ToArray();
                    byte[] frac = new byte[2];
                    whole = whole.Reverse().ToArray();
                    Array.Copy(toParse, 2, frac, 0, 2);
                    frac = frac.Reverse().ToArray();
                    Int16 iwhole = BitConverter.ToInt16(whole, 0);
                    UInt16 ifrac = BitConverter.ToUInt16(frac, 0);
                    float ret = iwhole + ((float)ifrac / 65536.0f);
                    val = (T)(object)ret;
                }
                if (typeof(T) == typeof(double))
                {
                    byte[] whole = toParse.Take(4).ToArray();
                    byte[] frac = new byte[4];
                    whole = whole.Reverse().ToArray();
                    Array.Copy(toParse, 4, frac, 0, 4);
                    frac = frac.Reverse().ToArray();
                    Int32 iwhole = BitConverter.ToInt32(whole, 0);
                    UInt32 ifrac = BitConverter.ToUInt32(frac, 0);
                    double ret = iwhole + ((double)ifrac / 4294967296.0);
                    val = (T)(object)ret;
                }

            }
        } //CGMFixedPrecision
        /// <summary>
        /// Color abstraction
        /// </summary>
        private class CGMColor : CGMTypedParameter<UInt32>
        {
            public CGMColor(CGMParamCfg cfg, CGMClass cls) : base(cfg, cls) { }
            public CGMColor(CGMParamCfg cfg, CGMClass cls, object tval) : this(cfg, cls) { Value = tval; }
            /// <summary>
            /// Common CGM colored color types
            /// </summary>
            public CGMColorType ColorType
            {
                get
                {
                    CGMParameter param = owner.owner.owner["color model"] as CGMParameter;
                    return (CGMColorType)Convert.ToUInt16(param.Value);
                }
            }
            public int Precision
            {
                get
                {
                    CGMParameter param = owner.owner.owner["color precision"] as CGMParameter;
                    return Convert.ToUInt16(param.Value);
                }
            }
            public override void Parse(byte[] toParse)
            {
                int bsize = Precision / 8;
                Value = (uint)((((toParse[0] & 0xff) << 16) | ((toParse[bsize] & 0xff) << 8) | (toParse[2 * bsize] & 0xff)));
            }
        }
        /// <summary>
        /// Length encoded string parameter type
        /// </summary>
        private class CGMString : CGMTypedParameter<string>
        {
            public CGMString(CGMParamCfg cfg, CGMClass cls) : base(cfg, cls) { }
            public CGMString(CGMParamCfg cfg, CGMClass cls, object tval) : this(cfg, cls) { Value = val; }
            /// <summary>
            /// Size of a scanned serialized string as length encoded binary parameter
            /// </summary>
            /// <param name="spec"><see cref="CGMClass.Parse"/> buffer</param>
            /// <param name="startOffset">offset from which to start</param>
            /// <returns>size of length header parsed</returns>
            public static int ParameterSize(byte[] spec, int startOffset)
            {
                bool bPartitions = false;
                int offset = startOffset;
                int size = 0;
                do
                {
                    int pSize = spec[offset];
                    offset++;
                    size++;
                    if (pSize == 255)
                    {
                        pSize = ((spec[offset] & 0xff) << 8) | (spec[offset + 1] & 0xff);
                        bPartitions = ((pSize >> 15) == 1) ? true : false;
                        offset += 2;
                        size += 2;
                    }
                    offset += pSize;
                    size += pSize;
                } while (bPartitions);

                // serialized string terminator is terminal >= {space}; the scan starts after the length header
                for (int i = (spec[startOffset] == 255) ? 3 : 1; i < size && i + startOffset < spec.Length; i++)
                {
                    if (Char.IsControl((char)(spec[i + startOffset])))
                    {
                        size = i;
                        break;
                    }
                }

                return size;
            }
            /// <summary>
            /// Parse length encoded string
            /// </summary>
            /// <param name="toParse">CGM buffer to be parsed</param>
            public override void Parse(byte[] toParse)
            {
                bool bPartitions = false;
                int offset = 0;
                do
                {
                    int pSize = toParse[offset];
                    offset++;
                    if (pSize == 255)
                    {
                        pSize = ((toParse[offset] & 0xff) << 8) | (toParse[offset + 1] & 0xff);
                        bPartitions = ((pSize >> 15) == 1) ? true : false;
                        offset += 2;
                    }
                    for (int i = offset; i < offset + pSize && i < toParse.Length; i++)
                    {
                        val = val + ((char)toParse[i]);
                    }
                    offset += pSize;
                } while (bPartitions && (offset < toParse.Length));
            }
        } //CGMString
        #endregion // CGMParameter
        ///////////////////////////////////////////////////////////////////////////////////
        // CGMClass
        ///////////////////////////////////////////////////////////////////////////////////
        #region CGMClass
        private class CGMClass : IndexOfNames<INamed>, ICGMClass, INamed
        {
            public CGMClassCfg config;
            public CGMElement owner;
            public CGMClass(CGMClassCfg cfg, CGMElement elem)
            {
                config = cfg;
                owner = elem;
                switch (owner.ElemID)
                {
                    case CGMElementID.CGM_ELEMT_METAFILE_DESCRIPTOR:
                        {
                            switch (ClassID)
                            {
                                case 3: Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)(0))); break;// CGM_CMDC_VDCTYPE
                                case 4: Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)(16))); break;// CGM_CMDC_INTGRPREC
                                case 5: Add(new CGMTypedParameter<UInt16>(config.parameters[1], this, (UInt16)(16))); break;// CGM_CMDC_REALPREC
                                case 6: Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)(16))); break;// CGM_CMDC_INDEXPREC
                                case 7: Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)(8))); break;// CGM_CMDC_CLRDPREC
                                case 16: Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)(16))); break;// CGM_CMDC_CLRIDPREC
                                case 19: Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)(1))); break;// CGM_CMDC_COLRMDL
                                default: break;
                            }
                            break;
                        }
                    case CGMElementID.CGM_ELEMT_PICTURE_DESCRIPTOR:
                        {
                            switch (ClassID)
                            {
                                case 1://CGM_CPTDC_SCALEMODE
                                case 5://CGM_CPTDC_TRANSPMODE
                                    Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)0));
                                    break;
                                case 2://CGM_CPTDC_LINEWMODE
                                case 3://CGM_CPTDC_MARKSMODE
                                    Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)1));
                                    break;
                                case 6://CGM_CPTDC_VDCEXT
                                    {
                                        Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)0));
                                        Add(new CGMTypedParameter<UInt16>(config.parameters[1], this, (UInt16)0));
                                        Add(new CGMTypedParameter<UInt16>(config.parameters[2], this, UInt16.MaxValue));
                                        Add(new CGMTypedParameter<UInt16>(config.parameters[3], this, UInt16.MaxValue));
                                        break;
                                    }
                            }
                            break;
                        } //CGM_ELEMT_PICTURE_DESCRIPTOR
                    case CGMElementID.CGM_ELEMT_CONTROL:
                        {
                            switch (ClassID)
                            {
                                case 1://CGM_CTLC_VDCIPREC
                                    Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)16));
                                    break;
                                case 4://CGM_CTLC_TRANPCNT
                                    Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)1));
                                    break;
                                case 3://CGM_CTLC_ACOLR
                                    {
                                        if (owner.CountID(ClassID) == 0)
                                        {
                                            Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)1));
                                        }
                                        else
                                        {
                                            // RGB conversion declared in <see cref="CGMParser.CGMColor.Parse"/>
                                            Add(new CGMColor(config.parameters[0], this, (UInt32)0x00ffffff));
                                        }

                                        break;
                                    }
                                case 19: Add(new CGMFixedPrecision<float>(config.parameters[0], this, 32767.0f)); break; // CGM_CTLC_MITRELIMIT
                            }
                            break;
                        } //CGM_ELEMT_CONTROL
                    case CGMElementID.CGM_ELEMT_ATTRIBUTE:
                        {
                            switch (ClassID)
                            {
                                case 2://line type
                                case 10://text font index
                                case 24://hatch index
                                case 27://edge type
                                    Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)1));
                                    break;
                                case 3://line width
                                case 28://edge width
                                    {
                                        if (owner.CountID(ClassID) == 0)
                                        {
                                            Add(new CGMFixedPrecision<float>(config.parameters[0], this, 1.0f));
                                        }
                                        else
                                        {
                                            Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)1));
                                        }
                                        break;
                                    }
                                case 4://line color
                                case 14://text color
                                case 23://fill color
                                case 29://edge color
                                    {
                                        if (owner.CountID(ClassID) == 0)
                                        {
                                            Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)1));
                                        }
                                        else
                                        {
                                            // RGB conversion declared in <see cref="CGMParser.CGMColor.Parse"/>
                                            Add(new CGMColor(config.parameters[0], this, (UInt32)0x00ffffff));
                                        }

                                        break;
                                    }
                                case 15://character height
                                    {
                                        Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)1));
                                        break;
                                    }
                                case 22://interior style
                                    Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)4));
                                    break;
                                case 30://edge visibility
                                    Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)0));
                                    break;
                                case 37://line cap
                                case 38://line join
                                case 44://edge cap
                                case 45://edge join
                                    {
                                        Add(new CGMTypedParameter<UInt16>(config.parameters[0], this, (UInt16)(3)));
                                        break;
                                    }
                                case 40://line type initial offset
                                case 47://edge type initial offset
                                    {
                                        Add(new CGMFixedPrecision<float>(config.parameters[0], this, 0.0f));
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }
                            break;
                        } //CGM_ELEMT_ATTRIBUTE
                    default:
                        break;
                }


            }

            public string Name
            {
                get
                {
                    return config.name;
                }
            }

            public int ClassID
            {
                get { return config.clsid; }
            }

            public int ParamIndex(CGMParameter parm)
            {
                // look for element parameters that are redundant through multiple classes
                List<CGMParameter> classMatchParams = new List<CGMParameter>();
                int upOffset = 0;
                if ((owner.ElemID != CGMElementID.CGM_ELEMT_GRAPHICAL_PRIMITIVE) && (!Name.Contains("list")) && (!Name.Contains("table")))
                {

                    foreach (CGMClass elem in owner)
                    {

                        if (elem == this)
                        {
                            break;
                        }
                        if (elem.config.name == config.name)
                        {
                            // match by class,
                            // enhance by class and parameter
                            foreach (CGMParameter eparm in elem)
                            {
                                if (eparm.config.name == parm.config.name)
                                {
                                    upOffset++;
                                }
                            }

                        }


                    }


                }
                // count parameters with the same name as the matching to get it's index
                foreach (CGMParameter element in this)
                {
                    if (element == parm)
                    {
                        return classMatchParams.Count + upOffset;
                    }
                    if (element.config.name == parm.config.name)
                    {
                        classMatchParams.Add(element);
                    }
                }
                // fall back parameter
                return classMatchParams.Count;
            }
            /// <summary>
            /// Lookup parameter to instantiate - e.g. (real, integer, point)
            /// </summary>
            /// <param name="cfg">configuration name must contain the complete name to search for</param>
            /// <param name="parm">output param that will be updated with new parameter that will be looked up</param>
            /// <returns>size of parameter</returns>
            public int GetLookupParam(CGMParamCfg cfg, ref CGMParameter parm)
            {
                string name = cfg.name;
                string skey = name.Substring(0, name.LastIndexOf(" "));
                CGMParameter ptype = this[skey + " type"] as CGMParameter;
                if (ptype != null)
                {
                    UInt16 lookup_type = Convert.ToUInt16(ptype.Value);

                    switch (lookup_type)
                    {
                        case 5: parm = new CGMTypedParameter<UInt16>(cfg, this); return 2;//Character 
                        case 11: return GetIntegerParam("index precision", cfg, ref parm);//Index
                        case 12: return GetIntegerParam("real precision", cfg, ref parm);//Real
                        case 13://Point
                        case 15://Point List
                            break;
                        case 14: parm = new CGMString(cfg, this); return -1;// string
                        case 16://CGM_PARMT_DOUBLEPAIR
                            {
                                return GetVDCParam(cfg, ref parm);
                            }
                    }


                }
                parm = new CGMTypedParameter<UInt16>(cfg, this);
                return 2; // fall back to short

            }
            public int GetVDCParam(CGMParamCfg cfg, ref CGMParameter parm)
            {
                CGMParameter p_vdct = owner.owner["vdc type"] as CGMParameter;
                UInt16 vdct = (UInt16)p_vdct.Value;
                //vdc: 0: integer, 1: real
                if (vdct == 0)
                {
                    return GetIntegerParam("vdc integer precision", cfg, ref parm);

                }
                else
                {
                    return GetRealParam("vdc real precision", cfg, ref parm);

                }
            }
            public int GetIntegerParam(string spec, CGMParamCfg cfg, ref CGMParameter parm)
            {
                CGMParameter prec = owner.owner[spec] as CGMParameter;
                if (prec != null)
                {
                    UInt16 precision = Convert.ToUInt16(prec.Value);
                    if (precision != 0)
                    {
                        switch (precision)
                        {
                            case 8: parm = new CGMTypedParameter<byte>(cfg, this); break;
                            case 16: parm = new CGMTypedParameter<UInt16>(cfg, this); break;
                            case 24:
                            case 32: parm = new CGMTypedParameter<UInt32>(cfg, this); break;
                            default: break;
                        }
                        return (precision / 8);
                    }
                }
                parm = new CGMTypedParameter<UInt16>(cfg, this);
                return 2; // fall back short

            }
            public int GetRealParam(string spec, CGMParamCfg cfg, ref CGMParameter parm)
            {
                CGMParameter prec = owner.owner[spec] as CGMParameter;
                if (prec != null)
                {
                    UInt16 precision = Convert.ToUInt16(prec.Value);
                    switch (precision)
                    {
                        case 9:// flt
                            {
                                parm = new CGMTypedParameter<float>(cfg, this);
                                return (int)(4);
                            }
                        case 12:// float
                            {
                                parm = new CGMTypedParameter<double>(cfg, this);
                                return (int)(8);
                            }
                        case 16:// fixed
                            {
                                parm = new CGMFixedPrecision<float>(cfg, this);
                                return (int)(2 * (precision / 8));
                            }
                        case 32:// Dbl
                            {
                                parm = new CGMFixedPrecision<double>(cfg, this);
                                return (int)(2 * (precision / 8));
                            }
                    }
                }
                parm = new CGMFixedPrecision<float>(cfg, this);
                return (int)(4); // fall back to float
            }
            public int GetParameter(CGMParamCfg cfg, ref CGMParameter parm)
            {
                int offset = 0;
                switch (cfg.type)
                {
                    case CGMParamType.CGM_PARMT_INTEGER_PREC:// integer
                        offset = GetIntegerParam("integer precision", cfg, ref parm);
                        break;
                    case CGMParamType.CGM_PARMT_DOUBLE_PREC://real
                        offset = GetRealParam("real precision", cfg, ref parm);
                        break;
                    case CGMParamType.CGM_PARMT_INDEX://index
                        offset = GetIntegerParam("index precision", cfg, ref parm);
                        break;
                    case CGMParamType.CGM_PARMT_SIZE://size
                        offset = GetIntegerParam(cfg.name + " specification mode", cfg, ref parm);
                        break;
                    case CGMParamType.CGM_PARMT_VDC://vdc
                        offset = GetVDCParam(cfg, ref parm);
                        break;
                    case CGMParamType.CGM_PARMT_LOOKUP:// lookup
                        offset = GetLookupParam(cfg, ref parm);
                        break;

                    default:
                        break;
                }
                return offset;
            }

            public void Parse(CGMElementInfo info, byte[] toParse)
            {
                int offset = info.headerOffset;
                int repeatName = -1;
                if (Count != 0)
                {
                    Clear();
                }
                if (config.parameters != null)
                {
                    for (int i = 0; i < config.parameters.Length; i++)
                    {
                        CGMParameter parm = null;
                        bool bNeedReverse = false;
                        int pSize = 0;
                        if (offset >= (toParse.Length - 1)) { break; }
                        switch (config.parameters[i].type)
                        {
                            case CGMParamType.CGM_PARMT_SHORT_ACTUAL:
                                {
                                    parm = new CGMTypedParameter<UInt16>(config.parameters[i], this);
                                    pSize = 2;
                                    bNeedReverse = true;
                                    break;
                                }
                            case CGMParamType.CGM_PARMT_BYTE_ACTUAL:
                                {
                                    parm = new CGMTypedParameter<byte>(config.parameters[i], this);
                                    pSize = 1;
                                    break;
                                }
                            case CGMParamType.CGM_PARMT_STRING:
                                {
                                    parm = new CGMString(config.parameters[i], this);
                                    pSize = CGMString.ParameterSize(toParse, offset);
                                    break;
                                }
                            case CGMParamType.CGM_PARMT_INTEGER_PREC:
                            case CGMParamType.CGM_PARMT_DOUBLE_PREC:
                            case CGMParamType.CGM_PARMT_VDC://real
                            case CGMParamType.CGM_PARMT_SIZE:
                            case CGMParamType.CGM_PARMT_INDEX:
                            case CGMParamType.CGM_PARMT_LOOKUP://int
                                {
                                    pSize = GetParameter(config.parameters[i], ref parm);
                                    if ((!(parm is CGMFixedPrecision<float>)
                                        && !(parm is CGMFixedPrecision<double>)
                                        && !(parm is CGMString)))
                                    {
                                        bNeedReverse = true;
                                    }
                                    if (pSize == -1)
                                    {
                                        pSize = CGMString.ParameterSize(toParse, offset);
                                    }
                                    break;
                                }
                            case CGMParamType.CGM_PARMT_COLOR:
                                {
                                    parm = new CGMColor(config.parameters[i], this);
                                    CGMColor pcol = parm as CGMColor;
                                    string comps = pcol.ColorType.Components();
                                    int vSize = comps.Length * (pcol.Precision / 8);
                                    pSize = vSize + (vSize % 2);
                                    break;
                                }
                            case CGMParamType.CGM_PARMT_REPEAT_BEGIN:
                                {
                                    repeatName = i;
                                    break;
                                }
                            case CGMParamType.CGM_PARMT_REPEAT_END:
                                {
                                    i = repeatName;
                                    break;
                                }
                        }
                        if (parm != null)
                        {
                            byte[] toParm = new byte[pSize];
                            if (toParse.Length > (offset - 1 + pSize))
                            {
                                Array.Copy(toParse, offset, toParm, 0, pSize);
                                offset += pSize;

                                // big-endian -> little-endian
                                if (bNeedReverse)
                                {
                                    toParm = toParm.Reverse().ToArray();
                                }
                                parm.Parse(toParm);
                                Add(parm);
                            }
                            else
                            {
                                throw new Exception("Corrupted CGM Buffer!");
                            }
                        }

                    }
                }
            }
        } //CGMClass
        #endregion // CGMClass
        ///////////////////////////////////////////////////////////////////////////////////
        // CGMElement
        ///////////////////////////////////////////////////////////////////////////////////
        #region CGMElement

        private class CGMElement : IndexOfNames<INamed>, ICGMElement, INamed
        {
            public CGMElemCfg config;
            public CGMParser owner;
            public CGMElement(CGMElemCfg cfg, CGMParser parser)
            {
                config = cfg;
                owner = parser;
                switch (ElemID)
                {
                    case CGMElementID.CGM_ELEMT_METAFILE_DESCRIPTOR:
                        {
                            Add(new CGMClass(config.classes[2], this));//vdc type
                            Add(new CGMClass(config.classes[3], this));//integer precision
                            Add(new CGMClass(config.classes[4], this));//real precision
                            Add(new CGMClass(config.classes[5], this));//index precision
                            Add(new CGMClass(config.classes[6], this));//color precision
                            Add(new CGMClass(config.classes[15], this));//name precision
                            Add(new CGMClass(config.classes[18], this));//color model
                            break;
                        }
                    case CGMElementID.CGM_ELEMT_PICTURE_DESCRIPTOR:
                        {
                            Add(new CGMClass(config.classes[0], this));//scaling mode
                            Add(new CGMClass(config.classes[1], this));//color selection mode
                            Add(new CGMClass(config.classes[2], this));//line width specification mode
                            Add(new CGMClass(config.classes[4], this));//edge width specification mode
                            Add(new CGMClass(config.classes[5], this));//vdc extent
                            break;
                        }
                    case CGMElementID.CGM_ELEMT_CONTROL:
                        {
                            Add(new CGMClass(config.classes[0], this));//vdc integer precision
                            Add(new CGMClass(config.classes[2], this));//auxiliary color (indexed)
                            Add(new CGMClass(config.classes[2], this));//auxiliary color (direct)
                            Add(new CGMClass(config.classes[3], this));//transparency
                            Add(new CGMClass(config.classes[15], this));//transparent cell color
                            break;
                        }
                    case CGMElementID.CGM_ELEMT_ATTRIBUTE:
                        {
                            Add(new CGMClass(config.classes[1], this));//line type
                            Add(new CGMClass(config.classes[2], this));//line width
                            Add(new CGMClass(config.classes[3], this));//line color (indexed)
                            Add(new CGMClass(config.classes[3], this));//line color (direct)
                            Add(new CGMClass(config.classes[9], this));//text font index
                            Add(new CGMClass(config.classes[13], this));//text color (indexed)
                            Add(new CGMClass(config.classes[13], this));//text color (direct)
                            Add(new CGMClass(config.classes[14], this));//character height
                            Add(new CGMClass(config.classes[21], this));//interior style
                            Add(new CGMClass(config.classes[22], this));//fill color (indexed)
                            Add(new CGMClass(config.classes[22], this));//fill color (direct)
                            Add(new CGMClass(config.classes[23], this));//hatch index
                            Add(new CGMClass(config.classes[26], this));//edge type
                            Add(new CGMClass(config.classes[27], this));//edge width
                            Add(new CGMClass(config.classes[28], this));//edge color (indexed)
                            Add(new CGMClass(config.classes[28], this));//edge color (direct)
                            Add(new CGMClass(config.classes[29], this));//edge visibility
                            Add(new CGMClass(config.classes[36], this));//line cap
                            Add(new CGMClass(config.classes[37], this));//line join
                            Add(new CGMClass(config.classes[39], this));//line type initial offset
                            Add(new CGMClass(config.classes[43], this));//edge cap
                            Add(new CGMClass(config.classes[44], this));//edge join
                            Add(new CGMClass(config.classes[46], this));//edge type initial offset
                            break;
                        }
                    default:
                        break;
                }
            }
            public string Name
            {
                get
                {
                    return config.name;
                }
            }
            public CGMElementID ElemID
            {
                get { return config.elem; }
            }
            public CGMClass FindID(int id)
            {
                foreach (CGMClass c in this)
                {
                    if (c.ClassID == id)
                    {
                        return c;
                    }
                }
                return null;
            }
            public int CountID(int id)
            {
                int count = 0;
                foreach (CGMClass c in this)
                {
                    if (c.ClassID == id)
                    {
                        count++;
                    }
                }
                return count;
            }

            public CGMClass Create(int id)
            {
                foreach (CGMClassCfg cfg in config.classes)
                {
                    if (cfg.clsid == id)
                    {

                        CGMClass di = new CGMClass(cfg, this);
                        Add(di);
                        return di;
                    }
                }
                return null;
            }
            /// <summary>
            /// Update a value of type T-pointer
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="parm">CGM Parameter Holder</param>
            /// <param name="tval">value updated given input param</param>
            public static void GetValue<T>(CGMParameter parm, ref T tval)
            {
                if (parm != null)
                {
                    if (tval is Enum)
                    {
                        Enum enm = tval as Enum;
                        object convt = Convert.ChangeType(parm.Value, Enum.GetUnderlyingType(enm.GetType()));
                        tval = (T)convt;
                    }
                    else
                    {
                        tval = (T)Convert.ChangeType(parm.Value, tval.GetType());
                    }
                }

            }
            /// <summary>
            /// Master parse method
            /// </summary>
            /// <param name="info">Element Header Information</param>
            /// <param name="toParse">byte stream to parse</param>
            /// <returns>a section of the stream parsed - or remainder of stream</returns>
            public byte[] Parse(CGMElementInfo info, byte[] toParse)
            {
                // it's possible that we need to parse additional rules.
                CGMClass specific = FindID(info.cls);
                if (specific == null)
                {
                    specific = Create(info.cls);
                }
                else if (ElemID == CGMElementID.CGM_ELEMT_GRAPHICAL_PRIMITIVE)
                {
                    // create a new class instance
                    specific = Create(info.cls);
                }

                byte[] retParse = null;

                // find offset subset of byte[] to encompass header and size.
                int offset = info.size;

                // moreover, look at partioned strings, which can only be the last parameter 

                if (info.bPartitions)
                {
                    bool bPartitions = info.bPartitions;
                    while (bPartitions)
                    {

                        int pSize = ((toParse[offset + info.headerOffset] & 0xff) << 8) | ((toParse[offset + info.headerOffset + 1] & 0xff));
                        bPartitions = ((pSize >> 15) == 1) ? true : false;
                        offset += 2 + (pSize & 0x7fff);
                    }

                }
                offset += info.headerOffset;

                // align on multiple of two 
                if ((offset % 2) == 1)
                {
                    offset++;
                }

                retParse = toParse.Take(offset).ToArray();


                if (specific != null)
                {
                    specific.Parse(info, retParse);
                    UIElement cgmUi = null;


                    if (ElemID == CGMElementID.CGM_ELEMT_GRAPHICAL_PRIMITIVE)
                    {
                        UInt32 cMode = 0;
                        var prmMode = owner["color selection mode"] as CGMParameter;
                        GetValue<UInt32>(prmMode, ref cMode);

                        switch (specific.ClassID)
                        {
                            case 1://CGM_GPRC_POLYLINE
                                {
                                    var poly = new System.Windows.Shapes.Polyline();
                                    for (int i = 0; i < specific.Count; i += 2)
                                    {
                                        var pX = specific[i] as CGMParameter;
                                        var pY = specific[i + 1] as CGMParameter;
                                        double dX = 0.0;
                                        double dY = 0.0;
                                        GetValue<double>(pX, ref dX);
                                        GetValue<double>(pY, ref dY);
                                        poly.Points.Add(new System.Windows.Point(dX, dY));
                                    }
                                    cgmUi = poly;
                                    break;
                                }
                            case 4://CGM_GPRC_TEXT
                                {
                                    string gcText = "";
                                    var pText = specific[3] as CGMParameter;
                                    GetValue<string>(pText, ref gcText);
                                    var tb = new TextBlock();
                                    tb.Text = gcText;

                                    UInt32 gcColor = 0;
                                    var pColor = owner["text color " + cMode] as CGMParameter;
                                    UInt32 fIndex = 0;

                                    var pFontIndex = owner["text font index"] as CGMParameter;

                                    GetValue<UInt32>(pFontIndex, ref fIndex);
                                    string fFace = "";

                                    var fList = owner["font list"] as CGMClass;

                                    var pFontFace = fList[(int)fIndex - 1] as CGMParameter;

                                    GetValue<string>(pFontFace, ref fFace);
                                    UInt32 gcHeight = 0;
                                    var pChrHgt = owner["character height"] as CGMParameter;

                                    GetValue<UInt32>(pChrHgt, ref gcHeight);
                                    if (cMode == 1)
                                    {
                                        GetValue<UInt32>(pColor, ref gcColor);
                                    }
                                    else
                                    {
                                        GetValue<UInt32>(pColor, ref gcColor);
                                        var ctab = owner["color table"] as CGMClass;
                                        if (ctab != null)
                                        {
                                            pColor = ctab[(int)gcColor + 1] as CGMParameter;
                                            GetValue<UInt32>(pColor, ref gcColor);
                                        }
                                    }
                                    tb.Foreground = new SolidColorBrush(GetColor(gcColor));
                                    tb.Background = Brushes.Transparent;
                                    tb.FontSize = (double)gcHeight;
                                    tb.FontFamily = new System.Windows.Media.FontFamily(fFace.Replace('_', ' '));

                                    cgmUi = tb;
                                    break;
                                }
                            case 7://CGM_GPRC_POLYGON
                                {
                                    var poly = new System.Windows.Shapes.Polygon();
                                    for (int i = 0; i < specific.Count; i += 2)
                                    {
                                        var pX = specific[i] as CGMParameter;
                                        var pY = specific[i + 1] as CGMParameter;
                                        double dX = 0.0;
                                        double dY = 0.0;
                                        GetValue<double>(pX, ref dX);
                                        GetValue<double>(pY, ref dY);
                                        poly.Points.Add(new System.Windows.Point(dX, dY));
                                    }
                                    cgmUi = poly;
                                    break;
                                }

                            case 11://CGM_GPRC_RECT
                                {
                                    System.Windows.Shapes.Rectangle r = new System.Windows.Shapes.Rectangle();
                                    double ulx = 0.0;
                                    double uly = 0.0;
                                    double lrx = 0.0;
                                    double lry = 0.0;
                                    var x0 = specific[0] as CGMParameter;
                                    var y0 = specific[1] as CGMParameter;
                                    var x1 = specific[2] as CGMParameter;
                                    var y1 = specific[3] as CGMParameter;
                                    GetValue<double>(x0, ref ulx);
                                    GetValue<double>(y0, ref uly);
                                    GetValue<double>(x1, ref lrx);
                                    GetValue<double>(y1, ref lry);

                                    r.Width = Math.Abs(ulx - lrx);
                                    r.Height = Math.Abs(uly - lry);
                                    cgmUi = r;
                                    break;
                                }
                            case 12://CGM_GPRC_CIRCLE
                                {
                                    System.Windows.Shapes.Ellipse c = new System.Windows.Shapes.Ellipse();
                                    double rad = 0.0;
                                    var prad = specific[2] as CGMParameter;
                                    GetValue<double>(prad, ref rad);

                                    c.Width = rad * 2.0;
                                    c.Height = rad * 2.0;
                                    cgmUi = c;
                                    break;
                                }
                            case 15://CGM_GPRC_CIRCULARARCCENTER
                            case 16://CGM_GPRC_CIRCULARARCCENTERCLOSE
                            case 18://CGM_GPRC_ELLIPSEARC
                            case 19://CGM_GPRC_ELLIPSEARCCLOSE
                                {
                                    System.Windows.Shapes.Path p = new System.Windows.Shapes.Path();
                                    p.Data = new PathGeometry();
                                    (p.Data as PathGeometry).Figures.Add(new PathFigure());
                                    ArcSegment arc = new ArcSegment();

                                    LineSegment start = new LineSegment();
                                    double Cx = 0.0;
                                    double Cy = 0.0;
                                    double Ulx = 0.0;
                                    double Uly = 0.0;
                                    double Lrx = 0.0;
                                    double Lry = 0.0;
                                    double Sx = 0.0;
                                    double Sy = 0.0;
                                    double Ex = 0.0;
                                    double Ey = 0.0;
                                    double rad = 0.0;
                                    CGMCloseTypes ctyp = CGMCloseTypes.CGM_CLOSE_OPEN;
                                    var Cxx = specific[0] as CGMParameter;
                                    var Cyx = specific[1] as CGMParameter;
                                    var Sxx = (CGMParameter)null;
                                    var Syx = (CGMParameter)null;
                                    var Exx = (CGMParameter)null;
                                    var Eyx = (CGMParameter)null;
                                    var Radx = (CGMParameter)null;
                                    var Ulxx = (CGMParameter)null;
                                    var Ulyx = (CGMParameter)null;
                                    var Lrxx = (CGMParameter)null;
                                    var Lryx = (CGMParameter)null;
                                    if (specific.ClassID == 15 || specific.ClassID == 16)
                                    {
                                        Sxx = specific[2] as CGMParameter;
                                        Syx = specific[3] as CGMParameter;
                                        Exx = specific[4] as CGMParameter;
                                        Eyx = specific[5] as CGMParameter;
                                        Radx = specific[6] as CGMParameter;
                                    }
                                    if (specific.ClassID == 18 || specific.ClassID == 19)
                                    {
                                        Ulxx = specific[2] as CGMParameter;
                                        Ulyx = specific[3] as CGMParameter;
                                        Lrxx = specific[4] as CGMParameter;
                                        Lryx = specific[5] as CGMParameter;
                                        Sxx = specific[6] as CGMParameter;
                                        Syx = specific[7] as CGMParameter;
                                        Exx = specific[8] as CGMParameter;
                                        Eyx = specific[9] as CGMParameter;
                                    }
                                    var Ctx = (CGMParameter)null;
                                    if (specific.ClassID == 16)
                                    {
                                        Ctx = specific[7] as CGMParameter;
                                    }
                                    if (specific.ClassID == 19)
                                    {
                                        Ctx = specific[10] as CGMParameter;
                                    }
                                    GetValue<double>(Cxx, ref Cx);
                                    GetValue<double>(Cyx, ref Cy);
                                    GetValue<double>(Ulxx, ref Ulx);
                                    GetValue<double>(Ulyx, ref Uly);
                                    GetValue<double>(Lrxx, ref Lrx);
                                    GetValue<double>(Lryx, ref Lry);
                                    GetValue<double>(Sxx, ref Sx);
                                    GetValue<double>(Syx, ref Sy);
                                    GetValue<double>(Exx, ref Ex);
                                    GetValue<double>(Eyx, ref Ey);
                                    GetValue<double>(Radx, ref rad);
                                    if (Ctx != null)
                                    {
                                        GetValue<CGMCloseTypes>(Ctx, ref ctyp);
                                    }
                                    (p.Data as PathGeometry).Figures[0].StartPoint = new Point(Sx, Sy);
                                    arc.Point = new Point(Ex, Ey);
                                    if (Radx != null)
                                    {
                                        arc.Size = new System.Windows.Size(rad, rad);
                                    }
                                    else
                                    {
                                        arc.Size = new System.Windows.Size(Math.Abs(Ulx - Lrx), Math.Abs(Uly - Lry));
                                    }

                                    arc.IsLargeArc = false;
                                    arc.SweepDirection = SweepDirection.Clockwise;
                                    start.Point = new Point(Cx, Cy);
                                    (p.Data as PathGeometry).Figures[0].Segments.Add(arc);
                                    if ((int)ctyp != 0)
                                    {
                                        (p.Data as PathGeometry).Figures[0].IsClosed = true;
                                        if (ctyp == CGMCloseTypes.CGM_CLOSE_PIE)
                                        {
                                            (p.Data as PathGeometry).Figures[0].Segments.Add(start);
                                        }
                                    }
                                    cgmUi = p;
                                    break;
                                }

                            case 17://CGM_GPRC_ELLIPSE
                                {
                                    System.Windows.Shapes.Ellipse c = new System.Windows.Shapes.Ellipse();
                                    double ulx = 0.0;
                                    double uly = 0.0;
                                    double lrx = 0.0;
                                    double lry = 0.0;
                                    var x0 = specific[2] as CGMParameter;
                                    var y0 = specific[3] as CGMParameter;
                                    var x1 = specific[4] as CGMParameter;
                                    var y1 = specific[5] as CGMParameter;
                                    GetValue<double>(x0, ref ulx);
                                    GetValue<double>(y0, ref uly);
                                    GetValue<double>(x1, ref lrx);
                                    GetValue<double>(y1, ref lry);
                                    c.Width = Math.Abs(lrx - ulx);
                                    c.Height = Math.Abs(lry - uly);

                                    cgmUi = c;
                                    break;
                                }
                        }
                        if (cgmUi != null && cgmUi is System.Windows.Shapes.Shape)
                        {
                            var shape = (cgmUi as System.Windows.Shapes.Shape);
                            CGMFillStyles fStyle = CGMFillStyles.CGM_FILL_EMPTY;
                            var pFStyle = owner["interior style"] as CGMParameter;
                            GetValue<CGMFillStyles>(pFStyle, ref fStyle);
                            var pTrans = owner["edge visibility"] as CGMParameter;
                            UInt32 edgeTrans = 0;
                            GetValue<UInt32>(pTrans, ref edgeTrans);
                            var pAux = owner["transparency"] as CGMParameter;
                            UInt32 auxCol = 0;
                            GetValue<UInt32>(pAux, ref auxCol);

                            string root = "line";
                            if (shape is System.Windows.Shapes.Ellipse || shape is System.Windows.Shapes.Rectangle || shape is System.Windows.Shapes.Polygon || (shape is System.Windows.Shapes.Path && (shape as System.Windows.Shapes.Path).Data is PathGeometry && ((shape as System.Windows.Shapes.Path).Data as PathGeometry).Figures[0].IsClosed))
                            {
                                root = "edge";
                            }

                            UInt32 fColor = 0, eColor = 0, aColor = 0;

                            var pFColor = owner["fill color " + cMode] as CGMParameter;
                            var pEColor = owner[root + " color " + cMode] as CGMParameter;
                            var pAColor = (auxCol == 0) ? owner["auxiliary color " + cMode] as CGMParameter : null;
                            if (cMode == 1) // direct mode
                            {
                                GetValue<UInt32>(pFColor, ref fColor);
                                GetValue<UInt32>(pEColor, ref eColor);
                                if (pAColor != null)
                                {
                                    GetValue<UInt32>(pAColor, ref aColor);
                                }
                            }
                            else if (cMode == 0)
                            {
                                var ctab = owner["color table"] as CGMClass;
                                if (ctab != null)
                                {
                                    GetValue<UInt32>(pFColor, ref fColor);
                                    GetValue<UInt32>(pEColor, ref eColor);
                                    pFColor = ctab[(int)fColor + 1] as CGMParameter;
                                    pEColor = ctab[(int)eColor + 1] as CGMParameter;
                                    GetValue<UInt32>(pFColor, ref fColor);
                                    GetValue<UInt32>(pEColor, ref eColor);

                                    if (pAColor != null)
                                    {
                                        GetValue<UInt32>(pAColor, ref aColor);
                                        pAColor = ctab[(int)aColor + 1] as CGMParameter;
                                        GetValue<UInt32>(pAColor, ref aColor);
                                    }
                                }
                            }

                            if (fStyle == CGMFillStyles.CGM_FILL_SOLID)
                            {
                                shape.Fill = new SolidColorBrush(GetColor(fColor));
                            }
                            else if (fStyle == CGMFillStyles.CGM_FILL_HATCH)
                            {
                                CGMHatchStyles hIndex = CGMHatchStyles.CGM_HATCH_VERTICAL;
                                var pHatch = owner["hatch index"] as CGMParameter;
                                GetValue<CGMHatchStyles>(pHatch, ref hIndex);
                                shape.Fill = CGMHatchStyleExtension.GetColoredHatch(hIndex, GetColor(fColor));
                            }
                            if (edgeTrans == 1 || fStyle == CGMFillStyles.CGM_FILL_EMPTY || root == "line")
                            {
                                shape.Stroke = new SolidColorBrush(GetColor(eColor));
                                if (pAColor != null)
                                {
                                    shape.Stroke = new SolidColorBrush(GetColor(aColor));
                                }
                            }
                            else
                            {
                                shape.Stroke = Brushes.Transparent;
                            }
                            var pWidth = owner[root + " width"] as CGMParameter;
                            UInt32 width = 1;
                            GetValue<UInt32>(pWidth, ref width);
                            var pLStyle = owner[root + " type"] as CGMParameter;
                            CGMLineStyles lStyle = CGMLineStyles.CGM_LINE_SOLID;
                            GetValue<CGMLineStyles>(pLStyle, ref lStyle);
                            var pLCap = owner[root + " cap"];
                            CGMCapTypes lCap = CGMCapTypes.CGM_CAP_ROUND;
                            GetValue<CGMCapTypes>(pLCap as CGMParameter, ref lCap);
                            var pLJoin = owner[root + " join"];
                            CGMJoinTypes lJoin = CGMJoinTypes.CGM_JOIN_ROUND;
                            GetValue<CGMJoinTypes>(pLJoin as CGMParameter, ref lJoin);
                            shape.StrokeThickness = (double)width;
                            shape.StrokeDashArray = CGMLineStyleExtension.GetStrokeCollection(lStyle);
                            shape.StrokeDashCap = CGMCapTypeExtension.GetLineCap(lCap);
                            shape.StrokeLineJoin = CGMJoinTypeExtension.GetLineJoin(lJoin);

                        }


                        if (cgmUi != null)
                        {
                            cgmUi.RenderTransform = new ScaleTransform(2.0, 2.0);
                            owner.shapes.Add(cgmUi);
                        }
                    }
                }
                int rem = toParse.Length - retParse.Length;
                byte[] parsed = new byte[rem];
                if ((rem + toParse.Length - parsed.Length) <= toParse.Length)
                {
                    Array.Copy(toParse, toParse.Length - parsed.Length, parsed, 0, rem);
                    return parsed;
                }
                else
                {
                    throw new Exception("Corrupted CGM Buffer!");
                }

            }
        } //CGMElement
        private struct CGMElementInfo
        {
            public CGMElementID id;
            public int cls;
            public int size;
            public bool bPartitions;
            public int headerOffset;
        }
        #endregion // CGMElement

        protected List<UIElement> shapes;

        private static Color GetColor(UInt32 color)
        {
            byte[] quad = { (byte)((color >> 24) & 0xff),
                (byte)((color >> 16) & 0xff),
                (byte)((color >> 8) & 0xff),
                (byte)(color & 0xff),
            };
            return Color.FromRgb(quad[1], quad[2], quad[3]);
        }

        public CGMParser()
        {
            shapes = new List<UIElement>();
            for (CGMElementID id = CGMElementID.CGM_ELEMT_DELIMETER; (int)id < config.Length; id++)
            {
                Add(new CGMElement(config[(int)id], this));
            }
        }

        /// <summary>
        /// Read the element header (id, class, length) from the start of the buffer
        /// </summary>
        /// <param name="cgm">CGM buffer starting at an element</param>
        /// <returns>element header information</returns>
        private static CGMElementInfo CreateElement(byte[] cgm)
        {
            CGMElementInfo info = new CGMElementInfo();
            int header = ((cgm[0] & 0xff) << 8) | (cgm[1] & 0xff);
            int shortSize = header & 31;
            int longSize = 0;
            if (cgm.Length >= 4)
            {
                longSize = (((cgm[2] & 0xff) << 8) | (cgm[3] & 0xff)) & 0x7fff;
            }
            info.id = (CGMElementID)(header >> 12);
            info.cls = (header >> 5) & 127;
            info.size = (shortSize == 31) ? longSize : shortSize;
            info.headerOffset = (shortSize == 31) ? 4 : 2;
            if (cgm.Length >= 4)
            {
                info.bPartitions = (shortSize == 31) && (((((cgm[2] & 0xff) << 8) | (cgm[3] & 0xff)) >> 15) == 1);
            }
            else
            {
                info.bPartitions = false;
            }
            return info;
        }

        /// <summary>
        /// Parse a complete CGM buffer into displayable elements
        /// </summary>
        /// <param name="cgm">CGM buffer</param>
        /// <returns>shapes and text produced by the graphical primitives</returns>
        public UIElement[] Parse(byte[] cgm)
        {
            if (shapes.Count != 0)
            {
                shapes.Clear();
            }
            byte[] remaining = cgm;
            do
            {
                CGMElementInfo info = CreateElement(remaining);
                if ((int)info.id >= Count)
                {
                    break;
                }
                CGMElement elem = this[(int)info.id] as CGMElement;
                remaining = elem.Parse(info, remaining);
            } while (remaining != null && remaining.Length != 0);
            return shapes.ToArray();
        }

        private static CGMElemCfg[] config =
        {
          new CGMElemCfg("delimiter", CGMElementID.CGM_ELEMT_DELIMETER,
            new CGMClassCfg[]{
              new CGMClassCfg("noop",0,null),
              new CGMClassCfg("begin metafile",1,null),
              new CGMClassCfg("end metafile",2,null),
              new CGMClassCfg("begin picture",3,null),
              new CGMClassCfg("begin picture body",4,null),
              new CGMClassCfg("end picture",5,null),
              new CGMClassCfg("begin segment",6,null),
              new CGMClassCfg("end segment",7,null),
              new CGMClassCfg("begin figure",9,null),
              new CGMClassCfg("end figure",10,null),
              new CGMClassCfg("begin protection region",13,null),
              new CGMClassCfg("end protection region",14,null),
              new CGMClassCfg("begin compound line",15,null),
              new CGMClassCfg("end compound line",16,null),
              new CGMClassCfg("begin compound text path",17,null),
              new CGMClassCfg("end compound text path",18,null),
              new CGMClassCfg("begin tile array",19,null),
              new CGMClassCfg("end tile array",20,null),
              new CGMClassCfg("begin application structure",21,new CGMParamCfg[]{
                new CGMParamCfg("application id",CGMParamType.CGM_PARMT_STRING),
                new CGMParamCfg("application type",CGMParamType.CGM_PARMT_STRING),
              }),
              new CGMClassCfg("begin application structure body",22,null),
              new CGMClassCfg("end application structure",23,null)
            }),
           new CGMElemCfg("metafile descriptor", CGMElementID.CGM_ELEMT_METAFILE_DESCRIPTOR,
            new CGMClassCfg[]{
              new CGMClassCfg("metafile version",1,null),
              new CGMClassCfg("metafile description",2,null),
              new CGMClassCfg("vdc type class",3,new CGMParamCfg[]{
                new CGMParamCfg("vdc type",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("integer precision class",4,new CGMParamCfg[]{
                new CGMParamCfg("integer precision",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("real precision class",5,new CGMParamCfg[]{
                new CGMParamCfg("real precision flag",CGMParamType.CGM_PARMT_SHORT_ACTUAL),
                new CGMParamCfg("real precision",CGMParamType.CGM_PARMT_INTEGER_PREC),
                new CGMParamCfg("real precision fraction",CGMParamType.CGM_PARMT_INTEGER_PREC),
              }),
              new CGMClassCfg("index precision class",6,new CGMParamCfg[]{
                new CGMParamCfg("index precision",CGMParamType.CGM_PARMT_INTEGER_PREC)
              }),
              new CGMClassCfg("color precision class",7,new CGMParamCfg[]{
                new CGMParamCfg("color precision",CGMParamType.CGM_PARMT_INTEGER_PREC)
              }),
              new CGMClassCfg("color index precision class",8,new CGMParamCfg[]{
                new CGMParamCfg("color index precision",CGMParamType.CGM_PARMT_INTEGER_PREC)
              }),
              new CGMClassCfg("maximum color index class",9,new CGMParamCfg[]{
                new CGMParamCfg("maximum color index",CGMParamType.CGM_PARMT_INTEGER_PREC)
              }),
              new CGMClassCfg("color value extent",10,null),
              new CGMClassCfg("metafile element list",11,null),
              new CGMClassCfg("metafile default replacement",12,null),
              new CGMClassCfg("font list",13,new CGMParamCfg[]{
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_BEGIN),
                  new CGMParamCfg("font entry $(n)",CGMParamType.CGM_PARMT_STRING),
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_END)
              }),
              new CGMClassCfg("character set list",14,null),
              new CGMClassCfg("character coding announcer",15,null),
              new CGMClassCfg("name precision class",16,new CGMParamCfg[]{
                new CGMParamCfg("name precision",CGMParamType.CGM_PARMT_INTEGER_PREC)
              }),
              new CGMClassCfg("maximum vdc extent",17,null),
              new CGMClassCfg("segment priority extent",18,null),
              new CGMClassCfg("color model class",19,new CGMParamCfg[]{
                new CGMParamCfg("color model",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("color calibration",20,null),
              new CGMClassCfg("font properties",21,null),
              new CGMClassCfg("glyph mapping",22,null),
              new CGMClassCfg("symbol library",23,null),
              new CGMClassCfg("picture directory",24,null),
            }),
          new CGMElemCfg("picture descriptor", CGMElementID.CGM_ELEMT_PICTURE_DESCRIPTOR,
            new CGMClassCfg[]{
              new CGMClassCfg("scaling mode class",1,new CGMParamCfg[]{
                new CGMParamCfg("scaling mode",CGMParamType.CGM_PARMT_SHORT_ACTUAL),
                new CGMParamCfg("scaling factor",CGMParamType.CGM_PARMT_DOUBLE_PREC)
              }),
              new CGMClassCfg("color selection mode class",2,new CGMParamCfg[]{
                new CGMParamCfg("color selection mode",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("line width specification mode class",3,new CGMParamCfg[]{
                new CGMParamCfg("line width selection mode",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("marker size specification mode class",4,new CGMParamCfg[]{
                new CGMParamCfg("marker size selection mode",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("edge width specification mode class",5,new CGMParamCfg[]{
                new CGMParamCfg("edge width specification mode",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("vdc extent",6,new CGMParamCfg[]{
                new CGMParamCfg("vdc extent upper left x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("vdc extent upper left y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("vdc extent lower right x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("vdc extent lower right y",CGMParamType.CGM_PARMT_VDC)
              }),
              new CGMClassCfg("background color",7,null),
              new CGMClassCfg("device viewport",8,null),
              new CGMClassCfg("device viewport specification mode",9,null),
              new CGMClassCfg("device viewport mapping",10,null),
              new CGMClassCfg("line representation",11,null),
              new CGMClassCfg("marker representation",12,null),
              new CGMClassCfg("text representation",13,null),
              new CGMClassCfg("fill representation",14,null),
              new CGMClassCfg("edge representation",15,null),
              new CGMClassCfg("interior style specification mode",16,new CGMParamCfg[]{
                new CGMParamCfg("interior style specification mode",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("line edge type definition",17,null),
              new CGMClassCfg("hatch style definition",18,null),
              new CGMClassCfg("geometric pattern definition",19,null),
              new CGMClassCfg("application structure directory",20,null)
            }),
          new CGMElemCfg("control", CGMElementID.CGM_ELEMT_CONTROL,
            new CGMClassCfg[]{
              new CGMClassCfg("vdc integer precision class",1,new CGMParamCfg[]{
                new CGMParamCfg("vdc integer precision",CGMParamType.CGM_PARMT_INTEGER_PREC)
              }),
              new CGMClassCfg("vdc real precision class",2,new CGMParamCfg[]{
                new CGMParamCfg("fixed vs floating",CGMParamType.CGM_PARMT_SHORT_ACTUAL),
                new CGMParamCfg("vdc real precision",CGMParamType.CGM_PARMT_INTEGER_PREC)
              }),
              new CGMClassCfg("auxiliary color class",3,new CGMParamCfg[]{
                new CGMParamCfg("auxiliary color $(color selection mode)",CGMParamType.CGM_PARMT_COLOR)
              }),
              new CGMClassCfg("transparency class",4,new CGMParamCfg[]{
                new CGMParamCfg("transparency",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("clip rectangle",5,null),
              new CGMClassCfg("clip indicator",6,new CGMParamCfg[]{
                new CGMParamCfg("clip indicator",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("line clipping mode class",7,new CGMParamCfg[]{
                new CGMParamCfg("line clipping mode",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("marker clipping mode class",8,new CGMParamCfg[]{
                new CGMParamCfg("marker clipping mode",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("edge clipping mode class",9,new CGMParamCfg[]{
                new CGMParamCfg("edge clipping mode",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("new region",10,null),
              new CGMClassCfg("save primitive context",11,null),
              new CGMClassCfg("restore primitive context",12,null),
              new CGMClassCfg("protection region indicator",17,null),
              new CGMClassCfg("generalized text path mode",18,null),
              new CGMClassCfg("mitre limit class",19,new CGMParamCfg[]{
                new CGMParamCfg("mitre limit",CGMParamType.CGM_PARMT_DOUBLE_PREC)
              }),
              new CGMClassCfg("transparent cell color",20,null),
            }),
          new CGMElemCfg("graphical primitives", CGMElementID.CGM_ELEMT_GRAPHICAL_PRIMITIVE,
            new CGMClassCfg[]{
              new CGMClassCfg("polyline",1,new CGMParamCfg[]{
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_BEGIN),
                  new CGMParamCfg("polyline x $(n)",CGMParamType.CGM_PARMT_VDC),
                  new CGMParamCfg("polyline y $(n)",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_END)
              }),
              new CGMClassCfg("disjoint polyline",2,null),
              new CGMClassCfg("polymarker",3,null),
              new CGMClassCfg("polyline",4,new CGMParamCfg[]{
                new CGMParamCfg("text x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("text y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("text is final",CGMParamType.CGM_PARMT_SHORT_ACTUAL),
                new CGMParamCfg("text",CGMParamType.CGM_PARMT_STRING),
              }),
              new CGMClassCfg("restricted text",5,null),
              new CGMClassCfg("append text",6,null),
              new CGMClassCfg("polygon",7,new CGMParamCfg[]{
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_BEGIN),
                  new CGMParamCfg("polygon x $(n)",CGMParamType.CGM_PARMT_VDC),
                  new CGMParamCfg("polygon y $(n)",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_END)
              }),
              new CGMClassCfg("polygon set",8,new CGMParamCfg[]{
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_BEGIN),
                  new CGMParamCfg("polygon set x $(n)",CGMParamType.CGM_PARMT_VDC),
                  new CGMParamCfg("polygon set y $(n)",CGMParamType.CGM_PARMT_VDC),
                  new CGMParamCfg("polygon set index $(0)",CGMParamType.CGM_PARMT_SHORT_ACTUAL),
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_END)
              }),
              new CGMClassCfg("cell array",9,null),
              new CGMClassCfg("generalized drawing primitive",10,null),
              new CGMClassCfg("rectangle",11,new CGMParamCfg[]{
                new CGMParamCfg("rectangle upper left x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("rectangle upper left y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("rectangle lower right x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("rectangle lower right y",CGMParamType.CGM_PARMT_VDC)
              }),
              new CGMClassCfg("circle",12,new CGMParamCfg[]{
                new CGMParamCfg("circle center x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circle center y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circle radius",CGMParamType.CGM_PARMT_VDC)
              }),
              new CGMClassCfg("circular arc point",13,null),
              new CGMClassCfg("generalized drawing primitive",14,null),
              new CGMClassCfg("circlar arc center",15,new CGMParamCfg[]{
                new CGMParamCfg("circular arc center x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center start x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center start y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center end x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center end y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center radius",CGMParamType.CGM_PARMT_VDC)
              }),
              new CGMClassCfg("circlar arc center close",16,new CGMParamCfg[]{
                new CGMParamCfg("circular arc center close x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center close y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center close start x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center close start y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center close end x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center close end y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center close radius",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("circular arc center close type",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("ellipse",17,new CGMParamCfg[]{
                new CGMParamCfg("ellipse x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("ellipse y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("ellipse upper left x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("ellipse upper left y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("ellipse lower right x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("ellipse lower right y",CGMParamType.CGM_PARMT_VDC),
              }),
              new CGMClassCfg("elliptical arc",18,new CGMParamCfg[]{
                new CGMParamCfg("elliptical arc x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc upper left x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc upper left y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc lower right x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc lower right y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc start x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc start y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc end x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc end y",CGMParamType.CGM_PARMT_VDC)
              }),
              new CGMClassCfg("elliptical arc close",19,new CGMParamCfg[]{
                new CGMParamCfg("elliptical arc close x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc close y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc close upper left x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc close upper left y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc close lower right x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc close lower right y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc close start x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc close start y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc close end x",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc close end y",CGMParamType.CGM_PARMT_VDC),
                new CGMParamCfg("elliptical arc close type",CGMParamType.CGM_PARMT_SHORT_ACTUAL),
              }),
              new CGMClassCfg("circular arc center reversed",20,null),
              new CGMClassCfg("connecting edge",21,null),
              new CGMClassCfg("hyperbolic arc",22,null),
              new CGMClassCfg("parabolic arc",23,null),
              new CGMClassCfg("non uniform b spline",24,null),
              new CGMClassCfg("non uniform rational b spline",25,null),
              new CGMClassCfg("polybezier",26,null),
              new CGMClassCfg("polysymbol",27,null),
              new CGMClassCfg("bitonal tile",28,null),
              new CGMClassCfg("tile",29,null),
            }),

          new CGMElemCfg("attributes", CGMElementID.CGM_ELEMT_ATTRIBUTE,
            new CGMClassCfg[]{
              new CGMClassCfg("bundle index",1,null),
              new CGMClassCfg("line type class",2,new CGMParamCfg[]{
                new CGMParamCfg("line type",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("line width class",3,new CGMParamCfg[]{
                new CGMParamCfg("line width",CGMParamType.CGM_PARMT_SIZE)
              }),
              new CGMClassCfg("line color class",4,new CGMParamCfg[]{
                new CGMParamCfg("line color $(color selection mode)",CGMParamType.CGM_PARMT_COLOR)
              }),
              new CGMClassCfg("marker bundle index",5,null),
              new CGMClassCfg("marker type",6,null),
              new CGMClassCfg("marker size class",7,new CGMParamCfg[]{
                new CGMParamCfg("marker size",CGMParamType.CGM_PARMT_SIZE)
              }),
              new CGMClassCfg("marker color class",8,new CGMParamCfg[]{
                new CGMParamCfg("marker color $(color selection mode)",CGMParamType.CGM_PARMT_COLOR)
              }),
              new CGMClassCfg("text bundle index",9,new CGMParamCfg[]{
                new CGMParamCfg("text bundle index",CGMParamType.CGM_PARMT_INDEX),
              }),
              new CGMClassCfg("text font index class",10,new CGMParamCfg[]{
                new CGMParamCfg("text font index",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("text precision class",11,new CGMParamCfg[]{
                new CGMParamCfg("text precision",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("character expansion factor",12,null),
              new CGMClassCfg("character spacing",13,null),
              new CGMClassCfg("text color class",14,new CGMParamCfg[]{
                new CGMParamCfg("text color $(color selection mode)",CGMParamType.CGM_PARMT_COLOR)
              }),
              new CGMClassCfg("character height class",15,new CGMParamCfg[]{
                new CGMParamCfg("character height",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("character orientation",16,null),
              new CGMClassCfg("text path",17,null),
              new CGMClassCfg("text alignment",18,null),
              new CGMClassCfg("character set index",19,null),
              new CGMClassCfg("alternate character set index",20,null),
              new CGMClassCfg("fill bundle index",21,null),
              new CGMClassCfg("interior style class",22,new CGMParamCfg[]{
                new CGMParamCfg("interior style",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("fill color class",23,new CGMParamCfg[]{
                new CGMParamCfg("fill color $(color selection mode)",CGMParamType.CGM_PARMT_COLOR)
              }),
              new CGMClassCfg("hatch index class",24,new CGMParamCfg[]{
                new CGMParamCfg("hatch index",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("pattern index class",25,new CGMParamCfg[]{
                new CGMParamCfg("pattern index",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("edge bundle index",26,null),
              new CGMClassCfg("edge type class",27,new CGMParamCfg[]{
                new CGMParamCfg("edge type",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("edge width class",28,new CGMParamCfg[]{
                new CGMParamCfg("edge width",CGMParamType.CGM_PARMT_SIZE)
              }),
              new CGMClassCfg("edge color class",29,new CGMParamCfg[]{
                new CGMParamCfg("edge color $(color selection mode)",CGMParamType.CGM_PARMT_COLOR)
              }),
              new CGMClassCfg("edge visibility class",30,new CGMParamCfg[]{
                new CGMParamCfg("edge visibility",CGMParamType.CGM_PARMT_SHORT_ACTUAL)
              }),
              new CGMClassCfg("fill reference point",31,null),
              new CGMClassCfg("pattern table",32,null),
              new CGMClassCfg("pattern size",33,null),
              new CGMClassCfg("color table",34,new CGMParamCfg[]{
                new CGMParamCfg("index",CGMParamType.CGM_PARMT_INDEX),
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_BEGIN),
                  new CGMParamCfg("color table index $(n)",CGMParamType.CGM_PARMT_COLOR),
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_END)
              }),
              new CGMClassCfg("aspect source",35,null),
              new CGMClassCfg("pick identifier",36,null),
              new CGMClassCfg("line cap class",37,new CGMParamCfg[]{
                new CGMParamCfg("line cap",CGMParamType.CGM_PARMT_INDEX),
                new CGMParamCfg("dash cap",CGMParamType.CGM_PARMT_INDEX),
              }),
              new CGMClassCfg("line join class",38,new CGMParamCfg[]{
                new CGMParamCfg("line join",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("line type continuation class",39,new CGMParamCfg[]{
                new CGMParamCfg("line type continuation",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("line type initial offset class",40,new CGMParamCfg[]{
                new CGMParamCfg("line type initial offset",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("text score",41,null),
              new CGMClassCfg("restricted text",42,null),
              new CGMClassCfg("interpolated interior",43,null),
              new CGMClassCfg("edge cap class",44,new CGMParamCfg[]{
                new CGMParamCfg("edge cap",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("edge join class",45,new CGMParamCfg[]{
                new CGMParamCfg("edge join",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("edge type continuation class",46,new CGMParamCfg[]{
                new CGMParamCfg("edge type continuation",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("edge type initial offset class",47,new CGMParamCfg[]{
                new CGMParamCfg("edge type initial offset",CGMParamType.CGM_PARMT_INDEX)
              }),
              new CGMClassCfg("symbol library index",48,null),
              new CGMClassCfg("symbol color class",49,new CGMParamCfg[]{
                new CGMParamCfg("symbol color $(color selection mode)",CGMParamType.CGM_PARMT_COLOR)
              }),
              new CGMClassCfg("symbol size",50,null),
              new CGMClassCfg("symbol orientation",51,null),

            }),
          new CGMElemCfg("escape", CGMElementID.CGM_ELEMT_ESCAPE,
            new CGMClassCfg[]{
              new CGMClassCfg("escape",1,null)
            }),
          new CGMElemCfg("segment control", CGMElementID.CGM_ELEMT_SEGMENT_CTRL_ATTRIBUTES,
            new CGMClassCfg[]{
              new CGMClassCfg("copy segment",1,null),
              new CGMClassCfg("inheritance filter",2,null),
              new CGMClassCfg("clip inheritance",3,null),
              new CGMClassCfg("segment transformation",4,null),
              new CGMClassCfg("segment highlighting",5,null),
              new CGMClassCfg("segment display priority",6,null),
              new CGMClassCfg("segment pick priority",7,null),
            }),
           new CGMElemCfg("application structure", CGMElementID.CGM_ELEMT_APP_STRUCTURE,
            new CGMClassCfg[]{
              new CGMClassCfg("application structure",1,new CGMParamCfg[]{
                new CGMParamCfg("application name",CGMParamType.CGM_PARMT_STRING),
                new CGMParamCfg("application length",CGMParamType.CGM_PARMT_LENGTH),
                new CGMParamCfg("application value type",CGMParamType.CGM_PARMT_SHORT_ACTUAL),
                new CGMParamCfg("application value count",CGMParamType.CGM_PARMT_SHORT_ACTUAL),
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_BEGIN),
                    new CGMParamCfg("application value $(n)",CGMParamType.CGM_PARMT_LOOKUP),
                new CGMParamCfg(null,CGMParamType.CGM_PARMT_REPEAT_END)
              }),
            })
        };
    }
}
