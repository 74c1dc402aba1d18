/*
 * Pairs an integer status with a message id, as plain properties without change notification.
 */
using Models.Entities;
using Newtonsoft.Json;
using System;


namespace Models.Entities
{
  public class Result
  {
    private int _status;
    public string _messageId;

    public int Status { get{return _status;} set{_status=value;} }
    public String MessageId { get{return _messageId;} set{_messageId=value;} }
  }
}
