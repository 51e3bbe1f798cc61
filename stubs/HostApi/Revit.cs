// Stand-in of the host CAD program's API (not the host's code): the command interface, the
// application, the document and its elements, and parameters, with only what the plug-in uses.
using System;
using System.Collections.Generic;
using Autodesk.Revit.Collections;
using Autodesk.Revit.Parameters;

namespace Autodesk.Revit
{
    public interface IExternalCommand
    {
        enum Result { Succeeded }

        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public Application Application { get; set; }
    }

    public class Application
    {
        public Document ActiveDocument { get; set; }
    }

    /// <summary>
    /// The model: elements get their ids, from 1 up, when they are added.
    /// </summary>
    public class Document
    {
        public ElementSet Elements { get; } = new ElementSet();

        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(Elements.Count + 1);
            Elements.Add(element);
            return element;
        }

        public Element get_Element(ref ElementId id)
        {
            foreach (Element element in Elements)
                if (element.Id.Value == id.Value) return element;
            return null;
        }
    }

    public class ElementSet : List<Element>
    {
    }

    /// <summary>
    /// An element's id; 0 names no element.
    /// </summary>
    public struct ElementId
    {
        public int Value;

        public ElementId(int value)
        {
            Value = value;
        }
    }

    public class Element
    {
        public ElementId Id { get; set; }
        public string Name { get; set; }
        public ParameterSet Parameters { get; } = new ParameterSet();

        public Parameter get_Parameter(BuiltInParameter id)
        {
            foreach (Parameter parameter in Parameters)
                if (parameter.Definition.BuiltInParameter == id) return parameter;
            return null;
        }
    }

    public class Definition
    {
        public string Name { get; set; }
        public BuiltInParameter BuiltInParameter { get; set; } = BuiltInParameter.INVALID;
        public ParameterType ParameterType { get; set; }
        public BuiltInParameterGroup ParameterGroup { get; set; }
    }

    /// <summary>
    /// A parameter holds one value; each As... method gives it when it has that kind, else the
    /// kind's empty value.
    /// </summary>
    public class Parameter
    {
        private readonly object value;

        public Parameter(string name, StorageType storageType, object value)
        {
            Definition = new Definition { Name = name };
            StorageType = storageType;
            this.value = value;
        }

        public Parameter(BuiltInParameter id, StorageType storageType, object value)
            : this(id.ToString(), storageType, value)
        {
            Definition.BuiltInParameter = id;
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; }

        public double AsDouble()
        {
            return value is double ? (double)value : 0.0;
        }

        public int AsInteger()
        {
            return value is int ? (int)value : 0;
        }

        public string AsString()
        {
            return value as string;
        }

        public ElementId AsElementId()
        {
            return value is ElementId ? (ElementId)value : new ElementId();
        }
    }

    public class Location
    {
    }

    public class LocationPoint : Location
    {
        /// <summary>
        /// Rotation about the vertical axis, in radians.
        /// </summary>
        public double Rotation { get; set; }
    }
}

namespace Autodesk.Revit.Collections
{
    public class ParameterSet : List<Parameter>
    {
        public bool IsEmpty
        {
            get { return Count == 0; }
        }
    }
}
