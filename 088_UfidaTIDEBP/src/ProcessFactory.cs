/*
 * Maps a requested process Type to a concrete process class, constructs it with the ParamContext,
 * and runs one step of it. Each method compares full type names against exactly two supported
 * classes and throws an Exception naming the type for anything else.
 */
using System;

namespace Ufida.T.IDE.BP
{
    class ProcessFactory
    {
        /// <summary>
        /// 处理档案、单据的复制
        /// </summary>
        public static bool HandleCopyProc(Type type, Ufida.T.EAP.MetaInfo.ParamContext pc)
        {
            // Only the voucher and archive copy classes are accepted. The context goes both to the
            // constructor and to CopyProc.
            if (type.FullName == typeof(VchCopyProcess).FullName)
            {
                return new VchCopyProcess(pc).CopyProc(pc);
            }
            else if (type.FullName == typeof(ArchCopyProcess).FullName)
            {
                return new ArchCopyProcess(pc).CopyProc(pc);
            }
            else throw new Exception("没有实现这个类型" + type.FullName + "!");
        }

        /// <summary>
        /// Same dispatch for the two create classes, returning the result of CreateProc.
        /// </summary>
        public static bool HandleCreateProc(Type type,Ufida.T.EAP.MetaInfo.ParamContext pc)
        {
            if (type.FullName == typeof(VchCreateProcess).FullName)
            {
                return new VchCreateProcess(pc).CreateProc(pc);
            }
            else if (type.FullName == typeof(ArchCreateProcess).FullName)
            {
                return new ArchCreateProcess(pc).CreateProc(pc);
            }
            else throw new Exception("没有实现这个类型" + type.FullName + "!");
        }

        /// <summary>
        /// Returns the integer status of CreateDtoMetaAndTableProc. ProcessBP treats 0 and 1 as
        /// success and -1 as failure.
        /// </summary>
        public static int HandleCreateDtoMetaAndTable(Type type, Ufida.T.EAP.MetaInfo.ParamContext pc)
        {
            if (type.FullName == typeof(VchCreateProcess).FullName)
            {
                return new VchCreateProcess(pc).CreateDtoMetaAndTableProc(pc);
            }
            else if (type.FullName == typeof(ArchCreateProcess).FullName)
            {
                return new ArchCreateProcess(pc).CreateDtoMetaAndTableProc(pc);
            }
            else throw new Exception("没有实现这个类型" + type.FullName + "!");
        }

        /// <summary>
        /// Copy counterpart that returns the status of CopyDtoMetaAndTableProc, read the same way
        /// by ProcessBP.
        /// </summary>
        public static int HandleCopyDtoMetaAndTable(Type type, Ufida.T.EAP.MetaInfo.ParamContext pc)
        {
            if (type.FullName == typeof(VchCopyProcess).FullName)
            {
                return new VchCopyProcess(pc).CopyDtoMetaAndTableProc(pc);
            }
            else if (type.FullName == typeof(ArchCopyProcess).FullName)
            {
                return new ArchCopyProcess(pc).CopyDtoMetaAndTableProc(pc);
            }
            else throw new Exception("没有实现这个类型" + type.FullName + "!");
        }
    }
}
