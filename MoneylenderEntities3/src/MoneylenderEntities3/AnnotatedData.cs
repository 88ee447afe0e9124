/*
 * Wraps another IRecordAccess and passes every call to it unchanged, except Write, which first
 * raises WatchWrites with the record so that subscribers see each write before it reaches the
 * wrapped store. Reads, deletes, counts and template lookups go straight through. The wrapper
 * holds no state beyond the reference to the wrapped store.
 */
using System;
using System.Collections.Generic;

using MineDex;

namespace MoneylenderEntities3
{
public class AnnotatedData : IRecordAccess
    {
    /// <summary>
    /// Handler signature for WatchWrites; it receives the record that is about to be written.
    /// </summary>
    public delegate void FormatAccessDelegate(Entity AnnotateRecord);

    /// <summary>
    /// Backing field for underlyingData; the constructor assigns it.
    /// </summary>
    private IRecordAccess			PRIVATEunderlyingData;

    /// <summary>
    /// Raised only by Write, before the wrapped store is called; with no subscribers the
    /// null-conditional invoke does nothing.
    /// </summary>
    public event		            FormatAccessDelegate	WatchWrites;


    /// <summary>
    /// There is no null check here, so a null store makes every forwarded member throw
    /// NullReferenceException.
    /// </summary>
    public AnnotatedData(IRecordAccess NewData)
        {
        underlyingData	= NewData;
        }


    public System.Collections.Generic.Dictionary<string, IndexBase>                             Indexes
        {
        get { return underlyingData.Indexes;    }
        }

    public System.Collections.Generic.Dictionary<string, TemplateWrapper>                       Templates
        {
        get { return underlyingData.Templates;    }
        }

    /// <summary>
    /// This is public and settable, so the wrapped store can be replaced later; each forwarded call
    /// reads it again, so a swap takes effect on the next call.
    /// </summary>
    public IRecordAccess                                                                        underlyingData
        {
        get { return PRIVATEunderlyingData; }
        set { PRIVATEunderlyingData = value;    }
        }


    public void                                                 AddTemplate(TemplateWrapper              NewTemplate)
        {
        underlyingData.AddTemplate(NewTemplate);
        }

    public long                                                 Count(string        IndexName)
        {
        return underlyingData.Count(IndexName);
        }

    /// <summary>
    /// Deletes are not reported to WatchWrites; only Write raises it.
    /// </summary>
    public void                                                 Delete(Entity       OldRecord)
        {
        underlyingData.Delete(OldRecord);
        }

    public System.Collections.Generic.List<Entity>             Read(System.Guid[]  RecordIDs, 
                                                                    string         IndexName)
        {
        return underlyingData.Read(RecordIDs, IndexName);
        }

    public Entity                                               Read(System.Guid    RecordID, 
                                                                    string         IndexName)
        {
        return underlyingData.Read(RecordID, IndexName);
        }

    public System.Collections.Generic.List<Entity>             ReadAll(string       IndexName)
        {
        return underlyingData.ReadAll(IndexName);
        }

    public TemplateWrapper                                      TemplateFromID(short                TemplateID)
        {
        return underlyingData.TemplateFromID(TemplateID);
        }

    public void                                                 Write(Entity CurrentRecord)
        {
        // Handlers run synchronously ahead of the store write; if one throws, the exception
        // propagates and the record is not written.
        WatchWrites?.Invoke(CurrentRecord);
        underlyingData.Write(CurrentRecord);
        }
    }
}
