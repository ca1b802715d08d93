/*
 * Packet that Subject.notify hands to the observers' onNotify.
 */
using System;

namespace Solvenex
{
    
    public class ObEvent//观察者 数据包
    {
        public ObEventType type ;
        public System.Object obj;
        public int value;// 预留
        public string value_str;
    }
}
