/*
 * Configures log4net from Logging\Application.log4net.config, found beside the executing assembly,
 * the first time this class is used. It then hands out loggers and looks up log4net repositories.
 * GetLog and GetLog1 take either a Type or any object, and name the logger after that Type or
 * after the object's runtime type. GetFileAppenderFileName reads the path of the first file
 * appender on the default repository's root logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Repository;
using log4net.Repository.Hierarchy;

namespace ESRI.ArcGIS.Video.Common.Logging
{
    public static class ApplicationLog
    {
        #region Fields

        private const string VideoLogConfigFileName = "Application.log4net.config";

        #endregion Fields

        #region Constructors

        static ApplicationLog()
        {
            FileInfo assemblyLocation = new FileInfo(Assembly.GetExecutingAssembly().Location);
            FileInfo videoConfigFile = new FileInfo(assemblyLocation.Directory + @"\Logging\" + VideoLogConfigFileName);

            // The static constructor runs before any member is used, so every logger handed out
            // here sees this configuration.
            log4net.Config.XmlConfigurator.Configure(videoConfigFile);
        } 

        #endregion Constructors

        #region Methods

        public static ILog GetLog(object obj)
        {
            if (obj is Type)
            {
                return LogManager.GetLogger(Assembly.GetExecutingAssembly(), (Type)obj);
            }
            else
            {
                // A null obj fails the Type test and reaches this call, which then throws
                // NullReferenceException.
                return LogManager.GetLogger(Assembly.GetExecutingAssembly(), obj.GetType());
            }
        }

        public static ILog GetLog1(object obj)
        {
            if (obj is Type)
            {
                return LogManager.GetLogger(Log4NetRepositoryName, (Type)obj);
            }
            else
            {
                return LogManager.GetLogger(Log4NetRepositoryName, obj.GetType());
            }
        }

        public static string GetFileAppenderFileName()
        {
            FileAppender fileAppender = ((Hierarchy)LogManager.GetRepository()).Root.Appenders.OfType<FileAppender>().FirstOrDefault();

            // Only appenders attached directly to the root logger are checked. If none is a
            // FileAppender, the method returns an empty string rather than null.
            if (fileAppender == null)
                return string.Empty;

            return fileAppender.File;
        }

        public static ILoggerRepository GetRepository(string name)
        {
            // Returns null when no repository has this name, and the first match when several do.
            List<ILoggerRepository> repositories = LogManager.GetAllRepositories().Where(x => x.Name == name).ToList();
            return repositories.FirstOrDefault();
        }

        public static List<ILoggerRepository> GetRepositories()
        {
            return LogManager.GetAllRepositories().ToList();
        }

        #endregion Methods

        public static string Log4NetRepositoryName { get { return "FullMotionVideoRepository"; } }
    }
}
