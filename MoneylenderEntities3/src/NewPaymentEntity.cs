/*
 * Declares an empty class with no fields, properties or methods.
 */
using AutoPayIntercom;
using MineDex;
using System.Data.SqlTypes;
using System.Windows;
using System.Windows.Controls;

public class NewPaymentEntity
{
}
