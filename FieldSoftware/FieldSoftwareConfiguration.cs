using System;
using System.Collections.Generic;
using System.IO;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// The framework's own registrations, which every program takes in: the settings kept in
    /// Settings.xml in the working directory, the shared object cache and the drive and test circles.
    /// </summary>
    public class FieldSoftwareConfiguration : ConfigurationExpression
    {
        public FieldSoftwareConfiguration()
        {
            For<Settings>().Use(() => new Settings(Path.Combine(Environment.CurrentDirectory, "Settings.xml"))).Singleton();
            For<Cache<CacheKey, object>>().Use(() => new Cache<CacheKey, object>()).Singleton();
            For<GasDriveCircleLoader>().Use<GasDriveCircleLoader>().Singleton();
            For<IEnumerable<GasDriveCircle>>().Use(context => context.GetInstance<GasDriveCircleLoader>());
            For<TestCircleLoader>().Use<TestCircleLoader>().Singleton();
            For<IEnumerable<TestCircle>>().Use(context => context.GetInstance<TestCircleLoader>());
        }
    }
}
