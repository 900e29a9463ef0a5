/*
 * The SLM console's component: what 031's controller asks of the SLM data, answered from 027's DAOs.
 */
using System;
using System.Collections.Generic;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

namespace SLM.Console.Component
{
    public interface IProductGroupProvider
    {
    }

    public interface ILicenseGroupProvider
    {
    }

    public interface IComputerGroupProvider
    {
    }

    public class SLMComponent
    {
        public static SLMComponent GetComponent() { return new SLMComponent(); }
        public static SLMComponent GetDemoComponent() { return new SLMComponent(); }
    }
}
