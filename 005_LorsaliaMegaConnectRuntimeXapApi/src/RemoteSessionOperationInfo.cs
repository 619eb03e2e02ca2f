/*
 * Describes an operation on an RDP session, optionally with a message to show, and converts it to
 * and from an XML string. ToRequestObjectString and the XElement constructor use the same element
 * names, so they must change together.
 */
using System;
using System.Xml.Linq;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    [CppJsonQt]
    public class RemoteSessionOperationInfo
    {
        public RemoteSessionOperationType OperationType { get; set; }

        public int RdpSessionId { get; set; }

        public SendMessageInfo SendMessageInfo { get; set; }

        /// <summary>
        /// Writes the enum by name and omits SendMessageInfo when null, because XElement skips null
        /// content. A null Title or Message becomes an empty element that reads back as "".
        /// </summary>
        public string ToRequestObjectString()
        {
            return new XElement(
                "RemoteSessionOperationInfo",
                new XElement("OperationType", OperationType),
                new XElement("RdpSessionId", RdpSessionId),
                SendMessageInfo == null
                    ? null
                    : new XElement(
                        "SendMessageInfo",
                        new XElement("Message", SendMessageInfo.Message),
                        new XElement("TimeoutSeconds", SendMessageInfo.TimeoutSeconds),
                        new XElement("Title", SendMessageInfo.Title)))
                .ToString();
        }

        public RemoteSessionOperationInfo()
        {
        }

        /// <summary>
        /// A missing OperationType or RdpSessionId element, or a missing child inside
        /// SendMessageInfo, throws NullReferenceException; an unknown enum name throws from
        /// Enum.Parse.
        /// </summary>
        public RemoteSessionOperationInfo(XElement root)
        {
            OperationType = (RemoteSessionOperationType)Enum.Parse(typeof(RemoteSessionOperationType), root.Element("OperationType").Value);
            RdpSessionId = int.Parse(root.Element("RdpSessionId").Value);

            var sendMessageElement = root.Element("SendMessageInfo");
            if (sendMessageElement != null)
            {
                SendMessageInfo = new SendMessageInfo();
                SendMessageInfo.Message = sendMessageElement.Element("Message").Value;
                SendMessageInfo.TimeoutSeconds = int.Parse(sendMessageElement.Element("TimeoutSeconds").Value);
                SendMessageInfo.Title = sendMessageElement.Element("Title").Value;
            }
        }
    }
}
