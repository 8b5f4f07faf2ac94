/*
 * Starts and stops three network helpers fetched from the service factory: an IP reporter, a
 * channel and an IP receiver. Each call sits in its own empty catch, so a missing service or a
 * failing call is silently skipped and the remaining ones still run. Stop ends only the channel
 * and the reporter, in the reverse of their start order, and makes no call on the receiver.
 */
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.NetJoin.Interface;

namespace Ufida.T.SM.PublishService
{
    public class AfterStarted
    {
        public void Start()
        {
            //上传在线信息
            try
            {
                // The as-cast yields null if the factory returns another type; the call below then
                // throws and the empty catch swallows it.
                INetJoinIPReporter iPReporter = ServiceFactory.getService(typeof(INetJoinIPReporter)) as INetJoinIPReporter;
                iPReporter.StartWorking();

            }
            catch (Exception)
            {
            }
            //守护
            try
            {
                INetJoinChannel channel = ServiceFactory.getService(typeof(INetJoinChannel)) as INetJoinChannel;
                channel.StartWorking();
            }
            catch (Exception)
            {

            }
            //开始监听分享端口地址
            try
            {
                INetJoinIPRecive iPRecive = ServiceFactory.getService(typeof(INetJoinIPRecive)) as INetJoinIPRecive;
                iPRecive.StartLoading();
            }
            catch (Exception)
            {
            }
        }

        public void Stop()
        {
            //守护
            try
            {
                INetJoinChannel channel = ServiceFactory.getService(typeof(INetJoinChannel)) as INetJoinChannel;
                channel.EndWorking();
            }
            catch (Exception)
            {

            }
            //上传在线信息
            try
            {
                INetJoinIPReporter iPReporter = ServiceFactory.getService(typeof(INetJoinIPReporter)) as INetJoinIPReporter;
                iPReporter.EndWorking();

            }
            catch (Exception)
            {
            }
        }
    }
}
