/*
 * Writes a new video file that pairs the input video with per-row telemetry from a CSV, as an
 * H.264 video track plus a KLV metadata track. Multiplex reads the CSV header to map columns to
 * MetadataItemIDs, using an optional field-map CSV first and then keyword matching on header
 * names. It opens the video with MediaProcessor and calls prefetch until the processor reports end
 * of file or a fatal error. For each frame the processor calls mediaVideoFrame, which forwards the
 * frame and, once the frame's time passes the pending row's time, encodes that row as KLV and
 * reads the next row. Rows may also gain frame center and corner coordinates, either computed from
 * sensor pose with UXForm or built from corner offsets added to the frame center.
 */
using System;using System.Collections.Generic;using System.IO;using System.Diagnostics;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;using AlteZo;

namespace ESRI.ArcGIS.Video.GvParGeoprocessing.Controller
{
/// <summary>
/// Registers itself with MediaProcessor as both the video consumer and the status consumer, so
/// frame, end-of-file and error callbacks all arrive on this instance while Multiplex is running.
/// </summary>
public class GvParMultiplexerController : VideoConsumer, StatusUpdateConsumer
  { public GvParMultiplexerController(string inputVideo, string inputCsv, string fieldMapCsv,
                            bool calcCoordinates, double aveElevation, 
                            int vCols, int vRows, double timeshiftadditive, double timeshiftslope,
                            float outBitRate, ITrackCancel trackcancel, IGPMessages message)
    {if(!AlteZoInitLibraryInit._isAlteZoInitLibraryInitialized)
      {AlteZoInitLibraryInit.AlteZoInitLibraryInitialize();}
      // Only paths are stored here. The CSV and the field map are not opened until Multiplex runs.
      this.inputVideo = inputVideo; this.inputCsv = inputCsv; this.fieldMapCsv = fieldMapCsv;
      // Field mapping is on only when the map file exists at construction time. A missing map file
      // is not an error; header keywords alone are then used.
      if(File.Exists(fieldMapCsv)){useFieldMapping = true;}
      metadataFieldColumns = new Dictionary<int,MetadataItemIDs>();
      calculateCoordinates = calcCoordinates; averageElevation = aveElevation; videoColumns = vCols; videoRows = vRows;
      // Converts the seconds-based shift to milliseconds, and the slope to milliseconds per
      // elapsed second. For example, additive 1.5 and slope 0.01 give timeShiftMs 1500 and
      // timeShiftSlope 10.
      timeShiftMs = (int)(timeshiftadditive * 1000); timeShiftSlope = timeshiftslope * 1000;
      _outBitRate = outBitRate; _message = message; _trackcancel = trackcancel;
      // The cancel tracker is also used as the progress display. The cast throws
      // InvalidCastException if the object passed in does not implement IStepProgressor.
      _stepProgressor = (IStepProgressor)trackcancel; _stopwatch = new Stopwatch();
    }
    private IGPMessages _message;
    private ITrackCancel _trackcancel;
    private IStepProgressor _stepProgressor;
    private Stopwatch _stopwatch;
    private int _processedSoFar;
    /// <summary>
    /// The constructor overwrites this default. Multiplex later clamps the value in place, so the
    /// clamped rate persists on the instance.
    /// </summary>
    private float _outBitRate = -1;
    /// <summary>
    /// Lower bound for the output video bit rate, in the same units as MediaProcessor.getBitRate.
    /// </summary>
    private float _minimumMultiplexingBitRate = 1500000;

    public bool Multiplex(string outputFile, ref string outMessages)
    {int rc, sec, min, procSec;
      // firstTime is reset so that the first data row of this run becomes time zero for all
      // metadata timestamps.
      MediaProcessor proc = null; StreamMultiplexerDataSink mux_data_sink = null; firstTime = 0;
      try
      {
         // A missing or unreadable CSV makes File.OpenRead throw inside initCsvParser. The catch
         // below turns that into an error message and a false result.
         if(initCsvParser() != 0)
         {outMessages += "Error initializing CSV Parser";
           return false;
         }
         // Consumes the first CSV line as the header. It must run before parseNextMetadata,
         // because it fills metadataFieldColumns, timeFieldIndex and the xform column indices that
         // row parsing reads.
         parseCsvHeader();
         // Every row's timing is built from this column, so without it there is nothing to align
         // rows to frames.
         if(timeFieldIndex < 0)
         {outMessages += "No unix timestamp field found"; return false;}
         // Computed coordinates are used only if they were requested and all nine required pose
         // columns were found. Otherwise the job continues with a warning and uses whatever
         // coordinate columns the CSV already has.
         useCameraXform = (calculateCoordinates & allXformFieldsPresent);
         if(calculateCoordinates & (!allXformFieldsPresent))
         {outMessages += "Calculate coordinates requested but not all required fields are present";}
         inputComplete = false;          
         proc = MediaProcessor.createFromFile(inputVideo);
         proc.setStatusUpdateConsumer(this);
       mux = new MediaMultiplexer();
       float rate = proc.getFrameRate();
       // The duration is converted to seconds and split into minutes and seconds for the progress
       // text. For example, 125000 ms gives 2:05.
       int duration = proc.getDuration();duration /= 1000;
       min = (int)(duration / 60); sec = (int)(duration - (min*60));
       List<MediaFormat> fmts = proc.getTrackInfo();
       for (int i = 0, fcount = fmts.Count; i < fcount; i++)
       {
         if (fmts[i].format_type == MediaFormat.MediaFormatType.VIDEO)
         {               
            // The bit rate is first raised to at least 1,500,000 and then capped at the source
            // rate, so the source rate wins when it is lower. Requested 800k with a 4M source
            // gives 1.5M; requested 6M gives 4M; a 1M source gives 1M.
            if (_outBitRate < _minimumMultiplexingBitRate){_outBitRate = _minimumMultiplexingBitRate;}
            float bitRate = proc.getBitRate(); if(_outBitRate > bitRate){_outBitRate = bitRate;}
            // Only the first video track is multiplexed. The loop breaks after wiring it, and the
            // return value of setUpConsumers is not checked.
            setUpConsumers(mux, fmts[i], _outBitRate, proc.getFrameRate());
            proc.setVideoConsumer(fmts[i].track_num, this);
            break;
         }
       }              
       // FileMode.Create replaces any existing output file.
       mux_data_sink = new StreamMultiplexerDataSink(new FileStream(outputFile, FileMode.Create));    
       mux.setOutputSink(mux_data_sink);    
       // The mux must be opened after both tracks are configured in setUpConsumers and after its
       // output sink is set.
       mux.open(); 
       proc.setRate(0.0f);
       // Loads the first data row as the pending payload before any frame arrives, so
       // mediaVideoFrame has something to compare against.
       parseNextMetadata();
       _message.AddMessage("Multiplexing...");
       // inputComplete is set only by mediaEOF and mediaFatalError. The loop therefore runs until
       // the processor signals one of them, or until the user cancels.
       while (!inputComplete)
       {
          if(!_stopwatch.IsRunning)
          {_stopwatch.Start();}
          // Cancellation logs a message and returns true, the same result as success.
          if(!_trackcancel.Continue())
          {_stopwatch.Stop(); _message.AddMessage("Cancelling...");return true;}
          // Converts the seconds processed so far into minutes:seconds. For example, 125 gives rc
          // 2 and procSec 5, shown as 2:05.
          rc = _processedSoFar / 60; procSec = _processedSoFar - (rc * 60);
          _stepProgressor.Message = "Processed : " + rc.ToString() + ":" + procSec.ToString("D2") + "  of  " + min.ToString() + ":" + sec.ToString("D2");
          // Each prefetch lets the processor deliver frames through the callbacks below. Those
          // callbacks advance _processedSoFar and the pending metadata.
          proc.prefetch();
       }
       // After the last frame, one pending row may remain, because no later frame passed its
       // timestamp. It is written here so it is not dropped.
       if(nextMetadata != null)
       {
       if(nextMetadata.items.Count > 0)     
       {try
        {
         KLVData_s klvData = MediaMetadataEncode.encodeKLV(MISB_0601_KEY,
                                                         nextMetadata.items.ToArray());
         // An empty encoding is skipped. Encoding errors are swallowed so that the final row
         // cannot fail an otherwise finished file.
         if(klvData.length > 0)
         {klvData.timestamp_millis = (int)nextMetadata.timestamp; 
          muxKlvSink.mediaKLVData(klvData);}
        }
        catch(Exception)
        {}
       }
       if(!_trackcancel.Continue())
       {_stopwatch.Stop(); _message.AddMessage("Cancelling...");return true;}}
       // A fatal media error reported through mediaFatalError turns an otherwise completed run
       // into a false result.
       return(!processingError);
      }catch(MediaException me)
       {outMessages += "MediaException encountered!\n" + me; return false;}
      catch(Exception e)
       {outMessages += "Exception encountered!\n" + e; return false;}
      finally
       {if(mux != null){mux.Dispose(); mux = null;}
        // The mux is disposed before its sink's stream is closed, and the processor is destroyed
        // after both. The CSV reader is released whatever the outcome.
        if(mux_data_sink != null){mux_data_sink.Close();}
        // destroyProcessor is called even when proc is still null, for example when the CSV failed
        // before the video was opened.
        MediaProcessor.destroyProcessor(proc);
        if(proc != null){proc.Dispose();}
        releaseCsvParser(); 
        if(_stopwatch != null)
        {_stopwatch.Stop(); _stopwatch = null;}        
       }
    }
               
    /// <summary>
    /// Reads one CSV row and turns it into nextMetadata, or sets nextMetadata to null at end of
    /// file. A null nextMetadata stops mediaVideoFrame from consuming further rows.
    /// </summary>
    private void parseNextMetadata()
    {if(csvParserGetFields() != 0)
      {nextMetadata = null; return;}
     if(csvParserFields.Length < 1)
      {nextMetadata = null; return;}
     // Throws FormatException if the timestamp cell is not an integer.
     long t = long.Parse(csvParserFields[timeFieldIndex].Trim());
     // Zero means no origin has been set yet, so the first nonzero timestamp becomes the origin.
     if(firstTime == 0){firstTime = t;}
     // The division by 1000 treats CSV times as 1000 times finer than the millisecond timeline of
     // the frames. For example, a difference of 2,500,000 gives relTime 2500.
     long relTime = (t - firstTime) / 1000;
     double secondsAccumulatedOffset = (double)relTime / 1000.0;
     // Applies a constant shift plus a drift that grows with elapsed time. With relTime 2500,
     // timeShiftMs 1500 and timeShiftSlope 10, the result is 2500 + 1500 + 25 = 4025 ms.
     relTime = relTime + timeShiftMs + (long)(timeShiftSlope * secondsAccumulatedOffset);
     nextMetadata = new MetadataPayload(relTime);
     // Holds five longitude/latitude pairs: slot j*2 is the longitude and j*2+1 the latitude of
     // point j. Point 0 is the center and points 1 to 4 are the corners.
     double[] xformResults = new double[10];
     double inx = 0; double iny = 0; double inz = 0;
     double x, y, z, pHeading, pRoll, pPitch, sRelAz, sRelEl, sRelRoll;
     
     if(useCameraXform)
     {//  build xform
       // The xform slots are filled by checkXformKeys. parseCsvHeader guarantees slots 0 to 8
       // whenever useCameraXform is true; any unparsable cell throws.
       x = double.Parse(csvParserFields[xformFieldIndices[sensorLonFieldIndex]]);
       y = double.Parse(csvParserFields[xformFieldIndices[sensorLatFieldIndex]]);
       z = double.Parse(csvParserFields[xformFieldIndices[sensorAltitudeFieldIndex]]);
       pHeading = double.Parse(csvParserFields[xformFieldIndices[platformHeadingFieldIndex]]);
       pRoll = double.Parse(csvParserFields[xformFieldIndices[platformRollFieldIndex]]);
       pPitch = double.Parse(csvParserFields[xformFieldIndices[platformPitchFieldIndex]]);
       sRelAz = double.Parse(csvParserFields[xformFieldIndices[sensorRelativeAzimuthFieldIndex]]);
       sRelEl = double.Parse(csvParserFields[xformFieldIndices[sensorRelativeElevationFieldIndex]]);
       // Relative roll is the only optional pose value. Slot 9 is outside the presence check in
       // parseCsvHeader, so roll defaults to 0 when its column is absent.
       sRelRoll = 0;
       if(xformFieldIndices[sensorRelativeRollFieldIndex] > -1)
       {sRelRoll = double.Parse(csvParserFields[xformFieldIndices[sensorRelativeRollFieldIndex]]);}
       cameraXform = new ESRI.ArcGIS.Video.CommonGeoprocessing.Functions.UXForm();
       cameraXform.setVideoProperties(videoColumns, videoRows, 0, 0);
       // Argument order is longitude, latitude, altitude, then platform heading, roll and pitch,
       // then sensor azimuth, elevation and roll.
       cameraXform.setPlatform(x,y,z,pHeading,pRoll,pPitch,sRelAz,sRelEl,sRelRoll);
       cameraXform.HorizontalFOV = double.Parse(csvParserFields[xformFieldIndices[sensorHorizFOVFieldIndex]]);
       cameraXform.AverageElevation = averageElevation;
       // calculate frame coordinates
       int[] xformRes = new int[5];
       // Point 0 is the image center. Points 1 to 4 are the outer pixel edges, hence the -0.5 and
       // size-0.5 values, going top-left, top-right, bottom-right, bottom-left.
       for(int j=0; j<5; j++)
       {
        switch(j)
         {
          case 1: inx = -0.5; iny = -0.5; break;
          case 2: inx = videoColumns - 0.5; iny = -0.5; break;
          case 3: inx = videoColumns - 0.5; iny = videoRows - 0.5; break;
          case 4: inx = -0.5; iny = videoRows - 0.5; break;
          // The center uses (columns-1)/2 across and (rows-0.5)/2 down. For 640x480 that gives
          // 319.5, 239.75.
          default: inx = videoColumns - 1; inx /= 2.0; iny = videoRows - 0.5; iny = iny / 2.0; break;
         }
        // A return code of 0 is treated as a successful projection. Only points that succeed are
        // added to the payload.
        xformRes[j] = cameraXform.transformForward(inx,iny,ref xformResults[j*2],ref xformResults[j*2+1],ref inz);
       }
       // The frame center elevation is taken from the configured average elevation, not from the
       // projection.
       if(xformRes[0] == 0)
         {nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.FRAME_CENTER_LON,xformResults[0]));
          nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.FRAME_CENTER_LAT,xformResults[1]));
          nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.FRAME_CENTER_ELEVATION,averageElevation));}
       if(xformRes[1] == 0)
         {nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LONGTITUDE_1,xformResults[2]));
          nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LATITUDE_1,xformResults[3]));}
        else
       {
        // If the top-left corner fails, the code walks down the left edge in tenths of the height
        // until a point projects. With 480 rows it tries rows 48, 96, …, 432. Setting i to 10 ends
        // the walk at the first success.
        for(int i=1; i<10; i++)
         {inx = (videoRows * i) / 10;
          xformRes[1] = cameraXform.transformForward(-0.5,inx,ref xformResults[2],ref xformResults[3],ref inz);
          if(xformRes[1] == 0)
           {nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LONGTITUDE_1,xformResults[2]));
            nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LATITUDE_1,xformResults[3]));
            i = 10;}
         }
       }
       if(xformRes[2] == 0)
         {nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LONGTITUDE_2,xformResults[4]));
          nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LATITUDE_2,xformResults[5]));}
        else
       {
        // Same fallback along the right edge for the top-right corner. Corners 3 and 4 have no
        // fallback and are simply omitted on failure.
        for(int i=1; i<10; i++)
         {iny = (videoRows * i) / 10;
          xformRes[2] = cameraXform.transformForward(videoColumns-0.5,iny,ref xformResults[4],ref xformResults[5],ref inz);
          if(xformRes[2] == 0)
           {nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LONGTITUDE_2,xformResults[4]));
            nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LATITUDE_2,xformResults[5]));
            i = 10;}         
         }
       }
       if(xformRes[3] == 0)
         {nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LONGTITUDE_3,xformResults[6]));
          nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LATITUDE_3,xformResults[7]));}
       if(xformRes[4] == 0)
         {nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LONGTITUDE_4,xformResults[8]));
          nextMetadata.items.Add(new DecodedMetadataItem_s(MetadataItemIDs.CORNER_LATITUDE_4,xformResults[9]));}       
     }
     
     // Corner offsets are relative to the frame center, so the center columns of the current row
     // are read first. Without center columns, centerLat and centerLon stay at 0 and the offsets
     // pass through unchanged.
     if(useCornerOffsets & (centerLatIndex > -1) & (centerLonIndex > -1))
     {// the center lat/long are used to correct the offset corner values
       centerLat = double.Parse(csvParserFields[centerLatIndex]);
       centerLon = double.Parse(csvParserFields[centerLonIndex]);
     }
     
     double temp = 0;
     MetadataItemIDs id; string data;
     // Every mapped column with a non-blank cell becomes one metadata item. The enum ID decides
     // whether the cell is parsed as a long, a string, an int or a double, and a parse failure
     // throws.
     for(int i=0; i<csvParserFields.Length; i++)
      {if(metadataFieldColumns.ContainsKey(i))
       {id = metadataFieldColumns[i]; 
        data = csvParserFields[i].Trim();
        if(!(data.Length < 1))
         {switch(id)
          {case MetadataItemIDs.TIME_STAMP: case MetadataItemIDs.START_TIME:
             nextMetadata.items.Add(new DecodedMetadataItem_s(id,long.Parse(data)));break;
           case MetadataItemIDs.MISSION_ID: case MetadataItemIDs.PLATFORM_TAIL_NUMBER:
           case MetadataItemIDs.PLATFORM_DESIGNATION: case MetadataItemIDs.IMAGE_SENSOR:
           case MetadataItemIDs.IMAGE_COORDINATE_SYSTEM: case MetadataItemIDs.CALL_SIGN:
           case MetadataItemIDs.ALTERNATE_PLATFORM_NAME:
             nextMetadata.items.Add(new DecodedMetadataItem_s(id,data));break;
           case MetadataItemIDs.ICINGDETECTED:case MetadataItemIDs.WEAPONLOAD:
           case MetadataItemIDs.WEAPONFIRED:case MetadataItemIDs.LASER_PRF_CODE:
           case MetadataItemIDs.STATIC_MODEL_NAME:case MetadataItemIDs.OPERATIONALMODE:
           case MetadataItemIDs.GENERIC_FLAG_DATA:
            nextMetadata.items.Add(new DecodedMetadataItem_s(id,int.Parse(data))); break;
           default:
            temp = double.Parse(data);
            // The range test relies on the numeric order of MetadataItemIDs values from
            // FRAME_CENTER_LAT to CORNER_LONGTITUDE_4. When the camera transform is on, CSV values
            // in this range go through the else branch unchanged, alongside the computed points.
            if((id >= MetadataItemIDs.FRAME_CENTER_LAT)&(id <= MetadataItemIDs.CORNER_LONGTITUDE_4)&(!useCameraXform))
            {if(!useCornerOffsets)
             {nextMetadata.items.Add(new DecodedMetadataItem_s(id,temp));}
             else
             {
               // In offset mode, corner latitudes get the center latitude added and corner
               // longitudes the center longitude. For example, 0.002 + 34.05 gives 34.052. Center
               // and elevation IDs in the range are kept as they are.
               switch(id)
               {
                 case MetadataItemIDs.CORNER_LATITUDE_1:
                 case MetadataItemIDs.CORNER_LATITUDE_2:
                 case MetadataItemIDs.CORNER_LATITUDE_3:
                 case MetadataItemIDs.CORNER_LATITUDE_4:
                  temp += centerLat;
                  nextMetadata.items.Add(new DecodedMetadataItem_s(id,temp));
                  break;
                 case MetadataItemIDs.CORNER_LONGTITUDE_1:
                 case MetadataItemIDs.CORNER_LONGTITUDE_2:
                 case MetadataItemIDs.CORNER_LONGTITUDE_3:
                 case MetadataItemIDs.CORNER_LONGTITUDE_4:
                  temp += centerLon;
                  nextMetadata.items.Add(new DecodedMetadataItem_s(id,temp));
                  break;
                 default:
                  nextMetadata.items.Add(new DecodedMetadataItem_s(id,temp));
                  break;
               }
             }
            }
            else
            {nextMetadata.items.Add(new DecodedMetadataItem_s(id,temp));}
            break;
          }
         }
        }
      }
    }
    // Determine which indexes the Xform fields are in
    private void parseCsvHeader()
     {int i;
      // On an empty file or a blank first line nothing is mapped. timeFieldIndex stays -1, and
      // Multiplex then fails with its missing-timestamp message.
      if(csvParserGetFields() != 0)
        {nextMetadata = null; return;}
       if(csvParserFields.Length < 1)
        {nextMetadata = null; return;}
      // initialize all XformFields to -1
      for(i=0;i<10;i++){xformFieldIndices[i] = -1;}     
      string metadataField; MetadataItemIDs id;
      // The field map runs first. Columns it claims are skipped by the keyword pass through the
      // ContainsKey test, so the map overrides keyword guesses.
      if(useFieldMapping){processFieldMapCsv(csvParserFields);}
      for(i=0; i<csvParserFields.Length; i++)
       {metadataField = csvParserFields[i].ToLower().Trim();
        id = MetadataItemIDs.NO_CONTENT;
        // Keyword matching leaves id as NO_CONTENT when nothing matches, and such columns are
        // ignored.
        UseKeyWords(metadataField, ref id);
        if((id != MetadataItemIDs.NO_CONTENT)&(!metadataFieldColumns.ContainsKey(i)))
          {metadataFieldColumns.Add(i,id); checkXformKeys(i,id);}
       }
      allXformFieldsPresent = true;
      // Only slots 0 to 8 are required. Slot 9, relative roll, is optional.
      for(i=0; i<9; i++)
      {
       if(xformFieldIndices[i] < 0){allXformFieldsPresent = false;}
      }
     }//  end parseCsvHeader
   
   /// <summary>
   /// Reads the map file line by line. Column 0 of each line holds a numeric metadata code and
   /// column 2 holds a CSV header name. Each line matches at most one CSV column, comparing names
   /// after trimming and lowercasing.
   /// </summary>
   private void processFieldMapCsv(string[] fields) 
   {
    int mapRecordsProcessed = 0;
    string[] fieldMapRecord = new string[10];
    char[] fieldChars = new char[1] {','}; 
    StreamReader fieldMapReader = new StreamReader(File.OpenRead(fieldMapCsv));
    string fieldMapStr = fieldMapReader.ReadLine();
    string videoField;
    MetadataItemIDs id = MetadataItemIDs.AIRBASE_BAROMETRIC_PRESSURE; // this value won't be used
    while(fieldMapStr != null)
    {
     // A line with fewer than three comma-separated values makes the index access below throw.
     fieldMapRecord = fieldMapStr.Split(fieldChars);
     if(fieldMapRecord[2] != null)
     {
      if(fieldMapRecord[2].Length > 0)
      {
       string csvField = fieldMapRecord[2].ToLower().Trim();
       for(int i=0; i<fields.Length; i++)
       {
        videoField = fields[i].ToLower().Trim();
        if(videoField.Equals(csvField))
        {
         // int.Parse runs only when column 2 names an actual CSV header, so a non-numeric code
         // throws only for matching lines.
         int dataRecord = int.Parse(fieldMapRecord[0]);
         bool result = lookupMetadataID(dataRecord,ref id);
         if(result)
         {
          // Dictionary.Add throws if two map lines name the same CSV column.
          metadataFieldColumns.Add(i,id); checkXformKeys(i,id);
          mapRecordsProcessed++;
          // Stops the column scan at the first match, so a duplicated header name is mapped only
          // once.
          i = fields.Length;
         }
        }
       }       
      }
      fieldMapStr = fieldMapReader.ReadLine();
     }
    }
    fieldMapReader.Close();
   }
   
   /// <summary>
   /// Translates a numeric field-map code into a MetadataItemIDs value. Unknown codes, such as 48
   /// or 66, return false and leave metadataID untouched.
   /// </summary>
   private bool lookupMetadataID(int index,ref MetadataItemIDs metadataID)
   {bool foundIt = true;
    switch(index)
   {
    case 2: metadataID = MetadataItemIDs.TIME_STAMP; break;
    case 3: metadataID = MetadataItemIDs.MISSION_ID; break;
    case 4: metadataID = MetadataItemIDs.PLATFORM_TAIL_NUMBER; break;
    case 5: metadataID = MetadataItemIDs.PLATFORM_HEADING_ANGLE; break;
    case 6: metadataID = MetadataItemIDs.PLATFORM_PITCH_ANGLE; break;
    case 7: metadataID = MetadataItemIDs.PLATFORM_ROLL_ANGLE; break;
    case 8: metadataID = MetadataItemIDs.TRUE_AIRSPEED; break;
    case 9: metadataID = MetadataItemIDs.INDICATED_AIRSPEED; break;
    case 10: metadataID = MetadataItemIDs.PLATFORM_DESIGNATION; break;
    case 11: metadataID = MetadataItemIDs.IMAGE_SENSOR; break;
    case 12: metadataID = MetadataItemIDs.IMAGE_COORDINATE_SYSTEM; break;
    case 13: metadataID = MetadataItemIDs.SENSOR_LATITUDE; break;
    case 14: metadataID = MetadataItemIDs.SENSOR_LONGITUDE; break;
    case 15: metadataID = MetadataItemIDs.SENSOR_ALTITUDE; break;
    case 16: metadataID = MetadataItemIDs.SENSOR_HORIZONTAL_FOV; break;
    case 17: metadataID = MetadataItemIDs.SENSOR_VERTICAL_FOV; break;
    case 18: metadataID = MetadataItemIDs.SENSOR_REL_AZIMUTH_ANGLE; break;
    case 19: metadataID = MetadataItemIDs.SENSOR_REL_ELEVATION_ANGLE; break;
    case 20: metadataID = MetadataItemIDs.SENSOR_REL_ROLL_ANGLE; break;
    case 21: metadataID = MetadataItemIDs.SLANT_RANGE; break;
    case 22: metadataID = MetadataItemIDs.TARGETWIDTH; break;
    case 23: metadataID = MetadataItemIDs.FRAME_CENTER_LAT; break;
    case 24: metadataID = MetadataItemIDs.FRAME_CENTER_LON; break;
    case 25: metadataID = MetadataItemIDs.FRAME_CENTER_ELEVATION; break;
    case 26: metadataID = MetadataItemIDs.CORNER_LATITUDE_1; break;
    case 27: metadataID = MetadataItemIDs.CORNER_LONGTITUDE_1; break;
    case 28: metadataID = MetadataItemIDs.CORNER_LATITUDE_2; break;
    case 29: metadataID = MetadataItemIDs.CORNER_LONGTITUDE_2; break;
    case 30: metadataID = MetadataItemIDs.CORNER_LATITUDE_3; break;
    case 31: metadataID = MetadataItemIDs.CORNER_LONGTITUDE_3; break;
    case 32: metadataID = MetadataItemIDs.CORNER_LATITUDE_4; break;
    case 33: metadataID = MetadataItemIDs.CORNER_LONGTITUDE_4; break;
    case 34: metadataID = MetadataItemIDs.ICINGDETECTED; break;
    case 35: metadataID = MetadataItemIDs.WIND_DIRECTION; break;
    case 36: metadataID = MetadataItemIDs.WIND_SPEED; break;
    case 37: metadataID = MetadataItemIDs.STATIC_PRESSURE; break;
    case 38: metadataID = MetadataItemIDs.DENSITY_ALTITUDE; break;
    case 39: metadataID = MetadataItemIDs.OUTSIDEAIRTEMP; break;
    case 40: metadataID = MetadataItemIDs.TARGETLOCATION_LATITUDE; break;
    case 41: metadataID = MetadataItemIDs.TARGETLOCATION_LONGTITUDE; break;
    case 42: metadataID = MetadataItemIDs.TARGETLOCATION_ELEVATION; break;
    case 43: metadataID = MetadataItemIDs.TARGETTRACK_GATE_WIDTH; break;
    case 44: metadataID = MetadataItemIDs.TARGETTRACK_GATE_HEIGHT; break;
    case 45: metadataID = MetadataItemIDs.TARGET_ERROR_CE90; break;
    case 46: metadataID = MetadataItemIDs.TARGET_ERROR_LE90; break;
    case 47: metadataID = MetadataItemIDs.GENERIC_FLAG_DATA; break;
    case 49: metadataID = MetadataItemIDs.DIFFERENTIAL_CORRECTION_FLAG; break;
    case 50: metadataID = MetadataItemIDs.AIRFRAME_PITCH_ANGLE; break;
    case 51: metadataID = MetadataItemIDs.VERTICAL_VELOCITY; break;
    case 52: metadataID = MetadataItemIDs.PLATFORM_SIDE_SLIP_ANGLE; break;
    case 53: metadataID = MetadataItemIDs.AIRBASE_BAROMETRIC_PRESSURE; break;
    case 54: metadataID = MetadataItemIDs.AIRBASE_ELEVATION; break;
    case 55: metadataID = MetadataItemIDs.RELATIVE_HUMAIDITY; break;
    case 56: metadataID = MetadataItemIDs.GROUNDSPEED; break;
    case 57: metadataID = MetadataItemIDs.GROUNDRANGE; break;
    case 58: metadataID = MetadataItemIDs.FUEL_REMINING; break;
    case 59: metadataID = MetadataItemIDs.CALL_SIGN; break;
    case 60: metadataID = MetadataItemIDs.WEAPONLOAD; break;
    case 61: metadataID = MetadataItemIDs.WEAPONFIRED; break;
    case 62: metadataID = MetadataItemIDs.LASER_PRF_CODE; break;
    case 63: metadataID = MetadataItemIDs.STATIC_MODEL_NAME; break;
    case 64: metadataID = MetadataItemIDs.PLATFORM_MAGNETIC_HEADING; break;
    case 65: metadataID = MetadataItemIDs.VERSIONNUMBER; break;
    case 67: metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_LATITUDE; break;
    case 68: metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_LONGTITUDE; break;
    case 69: metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_ALTITUDE; break;
    case 70: metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_NAME; break;
    case 71: metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_HEADING; break;
    case 72: metadataID = MetadataItemIDs.EVENTSTARTTIME; break;
    case 75: metadataID = MetadataItemIDs.SENSOR_ELLIPSOID_HEIGHT; break;
    case 76: metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_HEIGHT; break;
    case 77: metadataID = MetadataItemIDs.OPERATIONALMODE; break;
    case 78: metadataID = MetadataItemIDs.FRAME_CENTER_HEIGHT_ABOVE_ELLIPSOID; break;
    case 79: metadataID = MetadataItemIDs.SENSOR_VELOCITY_NORTH; break;
    case 80: metadataID = MetadataItemIDs.SENSOR_VELOCITY_EAST; break;
    // Codes 82 to 89 give the same corner IDs as 26 to 33, and 90 to 93 repeat earlier IDs. Only
    // 26 to 33 switch on offset mode below.
    case 82: metadataID = MetadataItemIDs.CORNER_LATITUDE_1; break;
    case 83: metadataID = MetadataItemIDs.CORNER_LONGTITUDE_1; break;
    case 84: metadataID = MetadataItemIDs.CORNER_LATITUDE_2; break;
    case 85: metadataID = MetadataItemIDs.CORNER_LONGTITUDE_2; break;
    case 86: metadataID = MetadataItemIDs.CORNER_LATITUDE_3; break;
    case 87: metadataID = MetadataItemIDs.CORNER_LONGTITUDE_3; break;
    case 88: metadataID = MetadataItemIDs.CORNER_LATITUDE_4; break;
    case 89: metadataID = MetadataItemIDs.CORNER_LONGTITUDE_4; break;
    case 90: metadataID = MetadataItemIDs.PLATFORM_PITCH_ANGLE; break;
    case 91: metadataID = MetadataItemIDs.PLATFORM_ROLL_ANGLE; break;
    case 92: metadataID = MetadataItemIDs.AIRFRAME_PITCH_ANGLE; break;
    case 93: metadataID = MetadataItemIDs.PLATFORM_SIDE_SLIP_ANGLE; break;
    default: foundIt = false; break;
    }
    // Mapping a code from 26 to 33 turns on corner-offset mode for the whole run. For example, 27
    // gives CORNER_LONGTITUDE_1 with offsets on, while 83 gives the same ID with offsets
    // unchanged.
    if(foundIt & (index > 25 & index < 34))
      { useCornerOffsets = true; }
    return foundIt;
   }// end lookupMetadataID
   
    /// <summary>
    /// Records where the timestamp, frame center and pose columns are, for use when rows are
    /// parsed. If several columns resolve to the same ID, the last one seen wins.
    /// </summary>
    private void checkXformKeys(int index, MetadataItemIDs id)
    {switch(id)
     {
      case MetadataItemIDs.TIME_STAMP:
       timeFieldIndex = index;
       break;
      case MetadataItemIDs.FRAME_CENTER_LAT:
       centerLatIndex = index;
       break; 
      case MetadataItemIDs.FRAME_CENTER_LON:
       centerLonIndex = index;
       break;        
      case MetadataItemIDs.SENSOR_LATITUDE:
       xformFieldIndices[sensorLatFieldIndex] = index;
       break;
      case MetadataItemIDs.SENSOR_LONGITUDE:
       xformFieldIndices[sensorLonFieldIndex] = index;
       break;
      case MetadataItemIDs.SENSOR_ALTITUDE:
       xformFieldIndices[sensorAltitudeFieldIndex] = index;
       break;       
      case MetadataItemIDs.SENSOR_REL_AZIMUTH_ANGLE:
       xformFieldIndices[sensorRelativeAzimuthFieldIndex] = index;
       break;
      case MetadataItemIDs.SENSOR_REL_ELEVATION_ANGLE:
       xformFieldIndices[sensorRelativeElevationFieldIndex] = index;
       break;
      case MetadataItemIDs.SENSOR_REL_ROLL_ANGLE:
       xformFieldIndices[sensorRelativeRollFieldIndex] = index;
       break;
      case MetadataItemIDs.SENSOR_HORIZONTAL_FOV:
       xformFieldIndices[sensorHorizFOVFieldIndex] = index;
       break;  
      case MetadataItemIDs.PLATFORM_HEADING_ANGLE:
       xformFieldIndices[platformHeadingFieldIndex] = index;
       break;
      case MetadataItemIDs.PLATFORM_PITCH_ANGLE:
       xformFieldIndices[platformPitchFieldIndex] = index;
       break;
      case MetadataItemIDs.PLATFORM_ROLL_ANGLE:
       xformFieldIndices[platformRollFieldIndex] = index;
       break;    
      // These IDs are listed explicitly but need no index. They fall through with no effect, as
      // any unlisted ID does.
      case MetadataItemIDs.AIRFRAME_PITCH_ANGLE: case MetadataItemIDs.PLATFORM_SIDE_SLIP_ANGLE:      
      case MetadataItemIDs.SENSOR_VERTICAL_FOV: case MetadataItemIDs.FRAME_CENTER_ELEVATION:      
      case MetadataItemIDs.CORNER_LATITUDE_1: case MetadataItemIDs.CORNER_LATITUDE_2:
      case MetadataItemIDs.CORNER_LATITUDE_3: case MetadataItemIDs.CORNER_LATITUDE_4:
        break; 
     }
    }// end checkXFormKeys
    
    /// <summary>
    /// Guesses an ID from a lowercased header name by substring tests. Groups are tried in order,
    /// and the first group whose test matches decides, even if no ID inside it matches. For
    /// example, "unix time" gives TIME_STAMP, while "sensor fov horizontal" is caught by the fov
    /// group before the sens group.
    /// </summary>
    private void UseKeyWords(string field, ref MetadataItemIDs metadataID)
    {
     // TrimStart with an empty array removes leading whitespace, so indented names still match the
     // StartsWith rules below.
     string fieldDesc = field.ToLower().TrimStart(new char[]{});
     // Any name containing "time" ends here. Without "uni", "stam" or "start" it maps to nothing,
     // so "mission start time" becomes START_TIME, not MISSION_ID.
     if(fieldDesc.Contains("time"))
     {
       if(fieldDesc.Contains("uni") | fieldDesc.Contains("stam"))
         {metadataID = MetadataItemIDs.TIME_STAMP; return;}
       else
       {
         if(fieldDesc.Contains("start"))
           metadataID = MetadataItemIDs.START_TIME;
         return;
       }
     }
     if(fieldDesc.Contains("view") | fieldDesc.Contains("fov"))
     {
       if(fieldDesc.Contains("hor"))
         {metadataID = MetadataItemIDs.SENSOR_HORIZONTAL_FOV; return;}
       if(fieldDesc.Contains("ver"))
         {metadataID = MetadataItemIDs.SENSOR_VERTICAL_FOV; return;}
       if(fieldDesc.Contains("name"))
         {metadataID = MetadataItemIDs.STATIC_MODEL_NAME;return;}
       return;
     }
     if(fieldDesc.StartsWith("sens"))
     {
       if(fieldDesc.Contains("latit"))
         {metadataID = MetadataItemIDs.SENSOR_LATITUDE; return;}
       if(fieldDesc.Contains("long"))
         {metadataID = MetadataItemIDs.SENSOR_LONGITUDE; return;}
       if(fieldDesc.Contains("altit"))
         {metadataID = MetadataItemIDs.SENSOR_ALTITUDE; return;}
       if(fieldDesc.Contains("rel"))
       {
         if(fieldDesc.Contains("azi"))
           {metadataID = MetadataItemIDs.SENSOR_REL_AZIMUTH_ANGLE; return;}
         if(fieldDesc.Contains("elev"))
           {metadataID = MetadataItemIDs.SENSOR_REL_ELEVATION_ANGLE; return;}
         if(fieldDesc.Contains("roll"))
           {metadataID = MetadataItemIDs.SENSOR_REL_ROLL_ANGLE; return;}
         return;
       }
       if(fieldDesc.Contains("veloc"))
       {
        // East does not return, so "sensor velocity east" falls through the north test and keeps
        // VELOCITY_EAST. A name containing both words would end as north.
        if(fieldDesc.Contains("east"))
          {metadataID = MetadataItemIDs.SENSOR_VELOCITY_EAST;}
        if(fieldDesc.Contains("nor"))
          {metadataID = MetadataItemIDs.SENSOR_VELOCITY_NORTH; return;}
        return;
       }
       if(fieldDesc.Contains("ellip"))
       {metadataID = MetadataItemIDs.SENSOR_ELLIPSOID_HEIGHT;return;}
       return;
     }
     if(fieldDesc.StartsWith("plat"))
     {
       if(fieldDesc.Contains("mag"))
         {metadataID = MetadataItemIDs.PLATFORM_MAGNETIC_HEADING; return;}
       if(fieldDesc.Contains("head"))
         {metadataID = MetadataItemIDs.PLATFORM_HEADING_ANGLE; return;}
       if(fieldDesc.Contains("roll"))
         {metadataID = MetadataItemIDs.PLATFORM_ROLL_ANGLE; return;}
       if(fieldDesc.Contains("pitch"))
         {metadataID = MetadataItemIDs.PLATFORM_PITCH_ANGLE; return;}
       if(fieldDesc.Contains("slip"))
         {metadataID = MetadataItemIDs.PLATFORM_SIDE_SLIP_ANGLE; return;}
       if(fieldDesc.Contains("attack"))
         {metadataID = MetadataItemIDs.AIRFRAME_PITCH_ANGLE; return;}
       if(fieldDesc.Contains("call"))
         {metadataID = MetadataItemIDs.CALL_SIGN; return;}
       // Speed names are tested only for ground, true, indicated and vertical. Designation, fuel
       // and tail are looked at only when "speed" is absent.
       if(fieldDesc.Contains("speed"))
       {
         if(fieldDesc.Contains("groun"))
           {metadataID = MetadataItemIDs.GROUNDSPEED;return;}
         if(fieldDesc.Contains("true"))
           {metadataID = MetadataItemIDs.TRUE_AIRSPEED;return;} 
         if(fieldDesc.Contains("indic"))
           {metadataID = MetadataItemIDs.INDICATED_AIRSPEED; return;}
         if(fieldDesc.Contains("vert"))
           {metadataID = MetadataItemIDs.VERTICAL_VELOCITY; return;}
       }
       else
       {
        if(fieldDesc.Contains("desig"))
          {metadataID = MetadataItemIDs.PLATFORM_DESIGNATION; return;}
        if(fieldDesc.Contains("fuel"))
          {metadataID = MetadataItemIDs.FUEL_REMINING; return;}
        if(fieldDesc.Contains("tail"))
          {metadataID = MetadataItemIDs.PLATFORM_TAIL_NUMBER;}
       }
       return;
     }     
     // "center" anywhere, not just a "frame" prefix, selects the frame-center group, so the checks
     // after this group never see such names.
     if(fieldDesc.StartsWith("frame") | fieldDesc.Contains("center"))
     {
       if(fieldDesc.Contains("lat"))
         {metadataID = MetadataItemIDs.FRAME_CENTER_LAT;return;}
       if(fieldDesc.Contains("lon"))
         {metadataID = MetadataItemIDs.FRAME_CENTER_LON;return;}
       if(fieldDesc.Contains("elev"))
         {metadataID = MetadataItemIDs.FRAME_CENTER_ELEVATION;return;}
       if(fieldDesc.Contains("hei"))
         {metadataID = MetadataItemIDs.FRAME_CENTER_HEIGHT_ABOVE_ELLIPSOID;return;}
       return;
     }
     if(fieldDesc.Contains("corner"))
     {
       // "offset" turns on corner-offset mode for the whole run, even if this header then maps to
       // no corner ID.
       if(fieldDesc.Contains("offset"))
       {
         useCornerOffsets = true;
       }
       if(fieldDesc.Contains("lat"))
       {
         // Digits are searched anywhere in the name, and 1 is tested before 2, 3 and 4. For
         // example, "corner lat 4" gives CORNER_LATITUDE_4.
         if(fieldDesc.Contains("1"))
           {metadataID = MetadataItemIDs.CORNER_LATITUDE_1;return;}
         if(fieldDesc.Contains("2"))
           {metadataID = MetadataItemIDs.CORNER_LATITUDE_2;return;}
         if(fieldDesc.Contains("3"))
           {metadataID = MetadataItemIDs.CORNER_LATITUDE_3;return;}
         if(fieldDesc.Contains("4"))
           {metadataID = MetadataItemIDs.CORNER_LATITUDE_4;return;}
       }
       else if(fieldDesc.Contains("lon"))
       {
         if(fieldDesc.Contains("1"))
           {metadataID = MetadataItemIDs.CORNER_LONGTITUDE_1;return;}
         if(fieldDesc.Contains("2"))
           {metadataID = MetadataItemIDs.CORNER_LONGTITUDE_2;return;}
         if(fieldDesc.Contains("3"))
           {metadataID = MetadataItemIDs.CORNER_LONGTITUDE_3;return;}
         if(fieldDesc.Contains("4"))
           {metadataID = MetadataItemIDs.CORNER_LONGTITUDE_4;return;}
       }
       return;
     }
     if(fieldDesc.StartsWith("target"))
     {
       if(fieldDesc.Contains("err"))
       {
         if(fieldDesc.Contains("ce90"))
           {metadataID = MetadataItemIDs.TARGET_ERROR_CE90;return;}
         if(fieldDesc.Contains("le90"))
           {metadataID = MetadataItemIDs.TARGET_ERROR_LE90;return;}
       }
       else if(fieldDesc.Contains("loc"))
       {
        if(fieldDesc.Contains("elev"))
           {metadataID = MetadataItemIDs.TARGETLOCATION_ELEVATION;return;}
        if(fieldDesc.Contains("lon"))
           {metadataID = MetadataItemIDs.TARGETLOCATION_LONGTITUDE;return;}
        if(fieldDesc.Contains("lat"))
           {metadataID = MetadataItemIDs.TARGETLOCATION_LATITUDE;return;}
       }
       else if(fieldDesc.Contains("gate"))
       {
         if(fieldDesc.Contains("width"))
           {metadataID = MetadataItemIDs.TARGETTRACK_GATE_WIDTH;return;}
         if(fieldDesc.Contains("height"))
           {metadataID = MetadataItemIDs.TARGETTRACK_GATE_HEIGHT;return;}
       }
       else if(fieldDesc.Contains("width"))
       {metadataID = MetadataItemIDs.TARGETWIDTH;}
       return;
     }
     if(fieldDesc.StartsWith("weap"))
     {
       if(fieldDesc.Contains("fired"))
         {metadataID = MetadataItemIDs.WEAPONFIRED;return;}
       if(fieldDesc.Contains("load"))
         {metadataID = MetadataItemIDs.WEAPONLOAD;return;}
       return;
     }
     if(fieldDesc.StartsWith("wind"))
     {
       if(fieldDesc.Contains("dir"))
         {metadataID = MetadataItemIDs.WIND_DIRECTION;return;}
       if(fieldDesc.Contains("spe"))
         {metadataID = MetadataItemIDs.WIND_SPEED;return;}
       return;
     }
     if(fieldDesc.StartsWith("airf"))
     {
       if(fieldDesc.Contains("baro"))
         {metadataID = MetadataItemIDs.AIRBASE_BAROMETRIC_PRESSURE;return;}
       if(fieldDesc.Contains("elev"))
         {metadataID = MetadataItemIDs.AIRBASE_ELEVATION;return;}
       return;
     }     
     if(fieldDesc.StartsWith("altern"))
     {
       if(fieldDesc.Contains("lat"))
         {metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_LATITUDE;return;}
       if(fieldDesc.Contains("lon"))
         {metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_LONGTITUDE;return;}
       if(fieldDesc.Contains("altit"))
         {metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_ALTITUDE;return;}
       if(fieldDesc.Contains("heig"))
         {metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_HEIGHT;return;}
       if(fieldDesc.Contains("head"))
         {metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_HEADING;return;}
       if(fieldDesc.Contains("nam"))
         {metadataID = MetadataItemIDs.ALTERNATE_PLATFORM_NAME;return;}
       return;
     }
     if(fieldDesc.StartsWith("image"))
     {
       if(fieldDesc.Contains("sens"))
         {metadataID = MetadataItemIDs.IMAGE_SENSOR;return;}
       if(fieldDesc.Contains("coord"))
         {metadataID = MetadataItemIDs.IMAGE_COORDINATE_SYSTEM;return;}
       return;
     }
	 // The remaining rules are single-word prefixes (or "humid" anywhere), each mapping straight
	 // to one ID.
	 if(fieldDesc.StartsWith("version"))
       {metadataID = MetadataItemIDs.VERSIONNUMBER;return;}
     if(fieldDesc.StartsWith("mission"))
       {metadataID = MetadataItemIDs.MISSION_ID;return;}
     if(fieldDesc.StartsWith("dens"))
       {metadataID = MetadataItemIDs.DENSITY_ALTITUDE;return;}
     if(fieldDesc.StartsWith("diff"))
       {metadataID = MetadataItemIDs.DIFFERENTIAL_CORRECTION_FLAG;return;}
     if(fieldDesc.StartsWith("generic"))
       {metadataID = MetadataItemIDs.GENERIC_FLAG_DATA;return;}
     if(fieldDesc.StartsWith("ground"))
       {metadataID = MetadataItemIDs.GROUNDRANGE;return;}
     if(fieldDesc.StartsWith("icing"))
       {metadataID = MetadataItemIDs.ICINGDETECTED;return;}
     if(fieldDesc.StartsWith("laser"))
       {metadataID = MetadataItemIDs.LASER_PRF_CODE;return;}
     if(fieldDesc.StartsWith("operat"))
       {metadataID = MetadataItemIDs.OPERATIONALMODE;return;}
     if(fieldDesc.StartsWith("outside"))
       {metadataID = MetadataItemIDs.OUTSIDEAIRTEMP;return;}
     if(fieldDesc.Contains("humid"))
       {metadataID = MetadataItemIDs.RELATIVE_HUMAIDITY;return;}
     if(fieldDesc.StartsWith("slant"))
       {metadataID = MetadataItemIDs.SLANT_RANGE;return;}
     if(fieldDesc.StartsWith("static"))
       {metadataID = MetadataItemIDs.STATIC_PRESSURE;return;}    
     return;
    }//  end usekeyWords
    
    /// <summary>
    /// Stops the prefetch loop in Multiplex and makes it return false.
    /// </summary>
    public void mediaFatalError(string arg0)
    {inputComplete = true; processingError = true;}

    /// <summary>
    /// Stops the prefetch loop. Multiplex then flushes the last pending row.
    /// </summary>
    public void mediaEOF()
    {inputComplete = true;}

    public void mediaStreamExtentsUpdate(int startMillis, int endMillis)
    {}   
    
    /* The process:
     * 1) VideoConsumer receives VideoFrameData for every frame
     * 2) Copy the video frame to the multiplexer
     * 3) If nextMetadata is for previous data, or current data, stuff it into the muxer
     * 4) Get the nextMetadata. Repeat until EOF.
     */
    public void mediaVideoFrame(VideoFrameData_s videoFrameData)
    {muxVidSink.mediaVideoFrame(videoFrameData);
     _processedSoFar = (int)(videoFrameData.timestamp_millis / 1000);
     // The test is strict: a row whose time equals the frame's waits for the next frame. At most
     // one row is consumed per frame, so rows denser than frames fall progressively behind.
     if((nextMetadata != null) && (videoFrameData.timestamp_millis > nextMetadata.timestamp))
     {if(nextMetadata.items.Count > 0)
       {
        // Cancellation here returns without reading the next row. The loop in Multiplex then sees
        // Continue() return false and ends the run.
        if(!_stopwatch.IsRunning)
         {_stopwatch.Start();}
        if(!_trackcancel.Continue())
         {_stopwatch.Stop(); _message.AddMessage("Cancelling...");return;}
        try
         {
          // Every packet is encoded with the same 16-byte key. The KLV timestamp is the row's
          // shifted millisecond time cast to int.
          KLVData_s klvData = MediaMetadataEncode.encodeKLV(MISB_0601_KEY,
                                                         nextMetadata.items.ToArray());
          if(klvData.length > 0)
          {klvData.timestamp_millis = (int)nextMetadata.timestamp; muxKlvSink.mediaKLVData(klvData);}
         }
         catch(Exception ke)
         {string s = ke.Message;}//  something was wrong with the data, skip it.
       }
       // Advances to the next row even when the current payload had no items, so empty rows are
       // skipped rather than retried.
       parseNextMetadata();
     }
    }
    
    /// <summary>
    /// Configures a two-track mux: KLV first, then an H.264 re-encode of the source video track. It
    /// stores the returned sinks in muxKlvSink and muxVidSink for mediaVideoFrame and Multiplex.
    /// </summary>
    private bool setUpConsumers(MediaMultiplexer mux, MediaFormat fmt, float bitRate, float frameRate)
    {// round to nearest frame rate
     // Snaps the rate to 30 or 60. For example, 29.97 gives 30, 50 gives 60 and 120 gives 60.
     if(frameRate <= 30) {frameRate =30;} else if(frameRate != 60){frameRate = 60;}
     try
     {int frame_height = ((VideoMediaFormat)fmt).frame_height;
      // Dimensions that are multiples of 4096, including 0, get 4 added. For example, 4096 becomes
      // 4100 and 0 becomes 4, while 1080 stays 1080.
      frame_height = ((frame_height % 4096) == 0) ? (frame_height+4) : frame_height;
      int frame_width = ((VideoMediaFormat)fmt).frame_width;
      frame_width = ((frame_width % 4096) == 0) ? (frame_width+4) : frame_width;
      VideoEncodingFormat vidFormat = new VideoEncodingFormat(VideoCodecType.H264, MediaPixelFormat.YUV_420_PLANAR,                           
                                                            1.0f, frame_width, frame_height, (int)bitRate, frameRate);
      mux.setNumTracks(2);
      KLVEncodingFormat klvFormat = new KLVEncodingFormat(1, true);
      muxKlvSink = mux.setKLVTrack(klvFormat);
      // The original source format is passed along with the new encoding format for the video
      // track.
      muxVidSink = mux.setVideoTrack((VideoMediaFormat)fmt, vidFormat);
      return true;
     }
     catch{return false;}
    }//  end setUpConsumers

  // Start of CSV Parsing
   private int initCsvParser()
   {csvParserStreamReader = new StreamReader(File.OpenRead(inputCsv));
    // File.OpenRead throws rather than returning null, so failures reach the caller as exceptions.
    if(csvParserStreamReader == null){return 1;}
    return 0;
   }
   
   private void releaseCsvParser()
   {if(csvParserStreamReader != null)
    {csvParserStreamReader.Dispose(); csvParserStreamReader = null;}
   }

   /// <summary>
   /// Returns 0 with csvParserFields filled, 1 at end of input or with no reader, and 2 for a blank
   /// line. Fields are split on every comma with no quote handling, so a quoted comma shifts all
   /// later columns.
   /// </summary>
   private int csvParserGetFields()
   {char[] csvFieldChars = new char[1] {','}; csvParserFields = null;
    if(csvParserStreamReader == null) {return 1;}
    string input = csvParserStreamReader.ReadLine();
    if(input == null){return 1;}
    if(input.Length < 1){return 2;}
    csvParserFields = input.Split(csvFieldChars);  
    return 0;
   }
   // end of CSV Parsing
   
   //  static members
   public static bool GetExtendedVideoProperties(string videoPath,ref Dictionary<string,float> videoProperties, ref string messages)
   {MediaProcessor proc = null;
    // Adds Width, Height, FrameRate and BitRate for each video track. Dictionary.Add throws on a
    // second video track or on keys already present, and that exception returns false with the
    // message appended.
    try
    {proc = MediaProcessor.createFromFile(videoPath);
     List<MediaFormat> fmts = proc.getTrackInfo();
     for (int i = 0, fcount = fmts.Count; i < fcount; i++)
     {
       if (fmts[i].format_type == MediaFormat.MediaFormatType.VIDEO)
       {
        VideoMediaFormat vfmt = (VideoMediaFormat)(fmts[i]);        
        float t = -1;
        // Width is scaled by the pixel aspect ratio when it is not 1. For example, 720 wide at
        // 1.333 reports about 960.
        if(vfmt.aspect_ratio != 1)
          {t = vfmt.aspect_ratio * vfmt.frame_width; }
        else
          {t = vfmt.frame_width;}
        videoProperties.Add("Width",t);
        float c = vfmt.frame_height;
        videoProperties.Add("Height",c);
        float r = proc.getFrameRate();
        videoProperties.Add("FrameRate",r);
        float b = proc.getBitRate();
        videoProperties.Add("BitRate",b);
       }
     }
    }catch(Exception e)
     {messages += "Exception encountered!\n" + e; return false;}
    finally
     {MediaProcessor.destroyProcessor(proc);}
    return true;
   }//  end GetExtendedVideoProperties
  
   /// <summary>
   /// Sinks returned by setUpConsumers. They are valid only after the mux is configured and until
   /// it is disposed in Multiplex's finally block.
   /// </summary>
   KLVConsumer muxKlvSink; VideoConsumer muxVidSink;
   string inputVideo, inputCsv, fieldMapCsv;
   private bool inputComplete,processingError;
   /// <summary>
   /// nextMetadata is the pending payload: built by parseNextMetadata, emitted when a frame passes
   /// its timestamp, and null once the CSV is exhausted.
   /// </summary>
   MediaMultiplexer mux; MetadataPayload nextMetadata;
   StreamReader csvParserStreamReader; string[] csvParserFields;
   private Dictionary<int,MetadataItemIDs> metadataFieldColumns;
     private long[] xformFieldIndices = new long[10];
     private long timeFieldIndex = -1;
     private long centerLatIndex = -1;
     private long centerLonIndex = -1;     
     /// <summary>
     /// Fixed slot numbers within xformFieldIndices. They are shared by checkXformKeys,
     /// parseCsvHeader's presence test and parseNextMetadata.
     /// </summary>
     private long sensorLatFieldIndex = 1;
     private long sensorLonFieldIndex = 0;
     private long sensorAltitudeFieldIndex = 2;
     private long platformRollFieldIndex = 3;
     private long platformPitchFieldIndex = 4;
     private long platformHeadingFieldIndex = 5;
     private long sensorHorizFOVFieldIndex = 6;
     private long sensorRelativeAzimuthFieldIndex = 7;
     private long sensorRelativeElevationFieldIndex = 8;
     private long sensorRelativeRollFieldIndex = 9;
     private bool allXformFieldsPresent;
     /// <summary>
     /// Static, so every instance shares and replaces the same transform object. parseNextMetadata
     /// rebuilds it for each row.
     /// </summary>
     private static ESRI.ArcGIS.Video.CommonGeoprocessing.Functions.UXForm cameraXform = null;
     private bool calculateCoordinates = false;
     private bool useCameraXform = false;
     private bool useFieldMapping = false;
     /// <summary>
     /// Set by the field map (codes 26 to 33) or by an "offset" header. Once set it stays on for
     /// the run and changes how corner values are written.
     /// </summary>
     private bool useCornerOffsets = false;
     private double averageElevation,centerLon,centerLat;
     private double timeShiftSlope;
     private int videoColumns,videoRows,timeShiftMs;
     private long firstTime;
     /// <summary>
     /// The 16-byte universal key passed to encodeKLV for every metadata packet.
     /// </summary>
     private static readonly byte[] MISB_0601_KEY = new byte[] { 0x06,0x0E,0x2B,0x34,0x02,0x0B,0x01,0x01,0x0E,0x01,0x03,0x01,0x01,0x00,0x00,0x00};
  }
}
