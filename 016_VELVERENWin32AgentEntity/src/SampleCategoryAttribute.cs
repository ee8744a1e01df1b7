/*
 * Tags an enum type or a field with a SampleBucket that is fixed in the constructor and exposed
 * read-only.
 */
using System;

namespace VELVEREN.Win32.Agent.Entity
{
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
    public class SampleCategoryAttribute: Attribute
    {
        public SampleCategoryAttribute(SampleBucket sampleBucket)
        {
            this.SampleBucket = sampleBucket;
        }

        public SampleBucket SampleBucket { get; }
    }
}
