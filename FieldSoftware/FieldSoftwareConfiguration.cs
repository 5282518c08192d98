using System;
using System.IO;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// The framework's own registrations, which every program takes in: the settings kept in
    /// Settings.xml in the working directory, and the shared object cache.
    /// </summary>
    public class FieldSoftwareConfiguration : ConfigurationExpression
    {
        public FieldSoftwareConfiguration()
        {
            For<Settings>().Use(() => new Settings(Path.Combine(Environment.CurrentDirectory, "Settings.xml"))).Singleton();
            For<Cache<CacheKey, object>>().Use(() => new Cache<CacheKey, object>()).Singleton();
        }
    }
}
