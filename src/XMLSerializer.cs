/*
 * Saves one object of type T to a file as XML with XmlSerializer and loads it back. Each call
 * opens its own FileStream and closes it in finally. A SerializationException is logged and then
 * rethrown.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class XMLSerializer<T> : ISerializer<T>
{
    public void Serialize(T data, string fileName)
    {
        var fs = new FileStream(fileName, FileMode.Create);
        var xmlSerializer = new XmlSerializer(typeof(T));
        try
        {
            xmlSerializer.Serialize(fs, data);
        }
        catch (System.Runtime.Serialization.SerializationException ex)
        {
            // Write failures go to the Unity log, while read failures below go to the console.
            Debug.LogError("Failed to serialize. Reason: " + ex.Message);
            throw;
        }
        finally
        {
            fs.Close();
        }
    }


    public T Deserialize(string fileName)
    {
        var fs = new FileStream(fileName, FileMode.Open);
        try
        {
            var xmlSerializer = new XmlSerializer(typeof(T));
            // The reader ignores DTDs and has no resolver, so doctype declarations are skipped and
            // no external resources are fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            var reader = XmlReader.Create(fs, settings);
            return (T)xmlSerializer.Deserialize(reader);
        }
        catch (System.Runtime.Serialization.SerializationException ex)
        {
            Console.WriteLine("Failed to deserialize. Reason: " + ex.Message);
            throw;
        }
        finally
        {
            fs.Close();
        }
    }
}
