/*
 * Declares UsedMoneyAttribute, an empty attribute with no members.
 */
using System;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

using MineDex;


using MoneylenderEntities3.Records;


namespace MoneylenderEntities3
{
public class UsedMoneyAttribute : Attribute
    { }
}
