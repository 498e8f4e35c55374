/*
 * Stand-in for the host framework's smart parts: views marked [SmartPart(id)] that the smart part
 * manager builds inside a work item, and the information they give the workspace showing them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Framework.PresentationModel.SmartParts
{
    public interface ISmartPart
    {
    }

    public interface ISmartPartInfo
    {
        string Title { get; set; }
    }

    public interface ISmartPartInfoProvider
    {
        ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType);
    }

    /// <summary>
    /// A smart part shown in a window of its own.
    /// </summary>
    public interface IWindow
    {
    }

    public interface ISmartPartManager
    {
        ISmartPart AddNewSmartPart(string smartPartId, string key, WorkItem owner);

        /// <summary>
        /// The smart part built under the id in the owner; null when there is none.
        /// </summary>
        ISmartPart GetSmartPart(string smartPartId, WorkItem owner);

        /// <summary>
        /// Builds the smart part that implements <typeparamref name="T"/>.
        /// </summary>
        T AddNewSmartPart<T>(string key, WorkItem owner);
    }

    /// <summary>
    /// How a list's rows are selected: by the grid's own selection.
    /// </summary>
    public enum SelectionMode
    {
        Grid
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SmartPartAttribute : Attribute
    {
        public SmartPartAttribute(string id)
        {
            this.Id = id;
        }

        public string Id { get; }
    }

    /// <summary>
    /// Holds the smart part informations a designer adds and hands out the one of a type.
    /// </summary>
    public class SmartPartInfoProvider : Component, ISmartPartInfoProvider
    {
        public List<ISmartPartInfo> Items { get; } = new List<ISmartPartInfo>();

        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            return this.Items.FirstOrDefault(smartPartInfoType.IsInstanceOfType);
        }
    }
}
