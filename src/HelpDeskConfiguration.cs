/*
 * Holds two numeric help desk limits in one shared instance that starts with defaults. Initialize
 * reads both limits from a configuration section. It replaces a default only when the parsed value
 * is positive.
 */
using System;
using BrariVan.Core.Configuration;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    /// <summary>
    /// Contains the configuration settings of the HelpDesk Service
    /// </summary>
    public class HelpDeskConfiguration
    {
        /// <summary>
        /// Created once when the type is first used and returned by GetInstance, so every caller
        /// sees whatever Initialize last set.
        /// </summary>
        private static HelpDeskConfiguration Instance = new HelpDeskConfiguration();

        private const int WorkOrderCopyRangeMaxDefault = 10;
        private const int NumberOfWorkOrdersForBatchOperationDefault = 100;

        private string NumberOfWorkOrdersForBatchOperationString = "NumberOfWorkOrdersForBatchOperation";

        public int WorkOrderCopyRangeMax
        {
            get 
            {
                return _workOrderCopyRangeMax;
            }
            private set
            {
                _workOrderCopyRangeMax = value;
            }
        }

        public int NumberOfWorkOrdersForBatchOperation 
        {
            get 
            {
                return _numberOfWorkOrdersForBatchOperation;
            }
            private set 
            {
                _numberOfWorkOrdersForBatchOperation = value;
            } 
        }

        /// <summary>
        /// Starting at the defaults keeps the properties usable if Initialize is never called or a
        /// setting is rejected.
        /// </summary>
        private int _workOrderCopyRangeMax = WorkOrderCopyRangeMaxDefault;
        private int _numberOfWorkOrdersForBatchOperation = NumberOfWorkOrdersForBatchOperationDefault;

        private HelpDeskConfiguration()
        {            
        }

        public static HelpDeskConfiguration GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Initializes the HelpDesk Configuration
        /// </summary>
        /// <param name="componentConfigurationSection"></param>
        public void Initialize(ConfigurationSection componentConfigurationSection)
        {            
            // Convert.ToInt32 throws FormatException on non-numeric text, so a malformed setting
            // stops Initialize before the batch size is read.
            int workOrderCopyRangeMax = Convert.ToInt32(componentConfigurationSection.GetStringParameterValue("WorkOrderCopyRangeMax"));
            // Example: a setting of 0 or -5 is ignored and the current limit (10 by default)
            // stays, while 25 replaces it.
            if (workOrderCopyRangeMax >= 1)
            {
                WorkOrderCopyRangeMax = workOrderCopyRangeMax;
            }

#pragma warning disable 0612
            int numberOfWorkOrdersForBatchOperation = Convert.ToInt32(componentConfigurationSection.GetStringParameterValue(NumberOfWorkOrdersForBatchOperationString));
            // The same rule as above applies: only a positive count replaces the batch size.
            if (numberOfWorkOrdersForBatchOperation > 0)
            {
                NumberOfWorkOrdersForBatchOperation = numberOfWorkOrdersForBatchOperation;
            }
#pragma warning restore 0612
        }
    }
}
