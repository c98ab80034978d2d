using System;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261107093121_AddServiceParts")]
    public partial class AddServiceParts : Migration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation(lc.ol.dA(), (object)lc.ol.da());
            modelBuilder.Entity(lc.ol.eS(), AddServiceParts.A.hmt ?? (AddServiceParts.A.hmt = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.hrg)));
            modelBuilder.Entity(lc.ol.Gg(), AddServiceParts.A.hmu ?? (AddServiceParts.A.hmu = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.a)));
            modelBuilder.Entity(lc.ol.GH(), AddServiceParts.A.hmv ?? (AddServiceParts.A.hmv = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.B)));
            modelBuilder.Entity(lc.ol.EJ(), AddServiceParts.A.hmw ?? (AddServiceParts.A.hmw = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.b)));
            modelBuilder.Entity(lc.ol.fK(), AddServiceParts.A.hmx ?? (AddServiceParts.A.hmx = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.C)));
            modelBuilder.Entity(lc.ol.dB(), AddServiceParts.A.hmy ?? (AddServiceParts.A.hmy = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.c)));
            modelBuilder.Entity(lc.ol.@do(), AddServiceParts.A.hmz ?? (AddServiceParts.A.hmz = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.D)));
            modelBuilder.Entity(lc.ol.ex(), AddServiceParts.A.hna ?? (AddServiceParts.A.hna = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.d)));
            modelBuilder.Entity(lc.ol.fY(), AddServiceParts.A.hnb ?? (AddServiceParts.A.hnb = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.E)));
            modelBuilder.Entity(lc.ol.Fl(), AddServiceParts.A.hnc ?? (AddServiceParts.A.hnc = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.e)));
            modelBuilder.Entity(lc.ol.db(), AddServiceParts.A.hnd ?? (AddServiceParts.A.hnd = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.F)));
            modelBuilder.Entity(lc.ol.Fd(), AddServiceParts.A.hne ?? (AddServiceParts.A.hne = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.f)));
            modelBuilder.Entity(lc.ol.dC(), AddServiceParts.A.hnf ?? (AddServiceParts.A.hnf = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.G)));
            modelBuilder.Entity(lc.ol.Fv(), AddServiceParts.A.hng ?? (AddServiceParts.A.hng = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.g)));
            modelBuilder.Entity(lc.ol.es(), AddServiceParts.A.hnh ?? (AddServiceParts.A.hnh = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.H)));
            modelBuilder.Entity(lc.ol.FW(), AddServiceParts.A.hni ?? (AddServiceParts.A.hni = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.h)));
            modelBuilder.Entity(lc.ol.dc(), AddServiceParts.A.hnj ?? (AddServiceParts.A.hnj = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.I)));
            modelBuilder.Entity(lc.ol.FN(), AddServiceParts.A.hnk ?? (AddServiceParts.A.hnk = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.i)));
            modelBuilder.Entity(lc.ol.dD(), AddServiceParts.A.hnl ?? (AddServiceParts.A.hnl = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.J)));
            modelBuilder.Entity(lc.ol.dd(), AddServiceParts.A.hnm ?? (AddServiceParts.A.hnm = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.j)));
            modelBuilder.Entity(lc.ol.Fz(), AddServiceParts.A.hnn ?? (AddServiceParts.A.hnn = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.K)));
            modelBuilder.Entity(lc.ol.fA(), AddServiceParts.A.hno ?? (AddServiceParts.A.hno = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.k)));
            modelBuilder.Entity(lc.ol.dx(), AddServiceParts.A.hnp ?? (AddServiceParts.A.hnp = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.L)));
            modelBuilder.Entity(lc.ol.dY(), AddServiceParts.A.hnq ?? (AddServiceParts.A.hnq = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.l)));
            modelBuilder.Entity(lc.ol.Ex(), AddServiceParts.A.hnr ?? (AddServiceParts.A.hnr = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.M)));
            modelBuilder.Entity(lc.ol.FT(), AddServiceParts.A.hns ?? (AddServiceParts.A.hns = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.m)));
            modelBuilder.Entity(lc.ol.eL(), AddServiceParts.A.hnt ?? (AddServiceParts.A.hnt = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.N)));
            modelBuilder.Entity(lc.ol.dE(), AddServiceParts.A.hnu ?? (AddServiceParts.A.hnu = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.n)));
            modelBuilder.Entity(lc.ol.de(), AddServiceParts.A.hnv ?? (AddServiceParts.A.hnv = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.O)));
            modelBuilder.Entity(lc.ol.fk(), AddServiceParts.A.hnw ?? (AddServiceParts.A.hnw = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.o)));
            modelBuilder.Entity(lc.ol.fL(), AddServiceParts.A.hnx ?? (AddServiceParts.A.hnx = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.P)));
            modelBuilder.Entity(lc.ol.dF(), AddServiceParts.A.hny ?? (AddServiceParts.A.hny = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.p)));
            modelBuilder.Entity(lc.ol.fv(), AddServiceParts.A.hnz ?? (AddServiceParts.A.hnz = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.Q)));
            modelBuilder.Entity(lc.ol.df(), AddServiceParts.A.hoa ?? (AddServiceParts.A.hoa = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.q)));
            modelBuilder.Entity(lc.ol.dG(), AddServiceParts.A.hob ?? (AddServiceParts.A.hob = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.R)));
            modelBuilder.Entity(lc.ol.EQ(), AddServiceParts.A.hoc ?? (AddServiceParts.A.hoc = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.r)));
            modelBuilder.Entity(lc.ol.dg(), AddServiceParts.A.hod ?? (AddServiceParts.A.hod = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.S)));
            modelBuilder.Entity(lc.ol.dH(), AddServiceParts.A.hoe ?? (AddServiceParts.A.hoe = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.s)));
            modelBuilder.Entity(lc.ol.Gh(), AddServiceParts.A.hof ?? (AddServiceParts.A.hof = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.T)));
            modelBuilder.Entity(lc.ol.gj(), AddServiceParts.A.hog ?? (AddServiceParts.A.hog = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.t)));
            modelBuilder.Entity(lc.ol.gK(), AddServiceParts.A.hoh ?? (AddServiceParts.A.hoh = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.U)));
            modelBuilder.Entity(lc.ol.Gt(), AddServiceParts.A.hoi ?? (AddServiceParts.A.hoi = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.u)));
            modelBuilder.Entity(lc.ol.GU(), AddServiceParts.A.hoj ?? (AddServiceParts.A.hoj = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.V)));
            modelBuilder.Entity(lc.ol.Gu(), AddServiceParts.A.hok ?? (AddServiceParts.A.hok = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.v)));
            modelBuilder.Entity(lc.ol.GV(), AddServiceParts.A.hol ?? (AddServiceParts.A.hol = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.W)));
            modelBuilder.Entity(lc.ol.Gz(), AddServiceParts.A.hom ?? (AddServiceParts.A.hom = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.w)));
            modelBuilder.Entity(lc.ol.GI(), AddServiceParts.A.hon ?? (AddServiceParts.A.hon = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.X)));
            modelBuilder.Entity(lc.ol.gA(), AddServiceParts.A.hoo ?? (AddServiceParts.A.hoo = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.x)));
            modelBuilder.Entity(lc.ol.dh(), AddServiceParts.A.hop ?? (AddServiceParts.A.hop = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.Y)));
            modelBuilder.Entity(lc.ol.fl(), AddServiceParts.A.hoq ?? (AddServiceParts.A.hoq = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.y)));
            modelBuilder.Entity(lc.ol.Fp(), AddServiceParts.A.hor ?? (AddServiceParts.A.hor = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.Z)));
            modelBuilder.Entity(lc.ol.FQ(), AddServiceParts.A.hos ?? (AddServiceParts.A.hos = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.z)));
            modelBuilder.Entity(lc.ol.dI(), AddServiceParts.A.hot ?? (AddServiceParts.A.hot = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aA)));
            modelBuilder.Entity(lc.ol.di(), AddServiceParts.A.hou ?? (AddServiceParts.A.hou = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aa)));
            modelBuilder.Entity(lc.ol.FE(), AddServiceParts.A.hov ?? (AddServiceParts.A.hov = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aB)));
            modelBuilder.Entity(lc.ol.dV(), AddServiceParts.A.how ?? (AddServiceParts.A.how = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ab)));
            modelBuilder.Entity(lc.ol.dJ(), AddServiceParts.A.hox ?? (AddServiceParts.A.hox = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aC)));
            modelBuilder.Entity(lc.ol.dj(), AddServiceParts.A.hoy ?? (AddServiceParts.A.hoy = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ac)));
            modelBuilder.Entity(lc.ol.Gi(), AddServiceParts.A.hoz ?? (AddServiceParts.A.hoz = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aD)));
            modelBuilder.Entity(lc.ol.gD(), AddServiceParts.A.hpa ?? (AddServiceParts.A.hpa = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ad)));
            modelBuilder.Entity(lc.ol.eS(), AddServiceParts.A.hpb ?? (AddServiceParts.A.hpb = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aE)));
            modelBuilder.Entity(lc.ol.Gg(), AddServiceParts.A.hpc ?? (AddServiceParts.A.hpc = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ae)));
            modelBuilder.Entity(lc.ol.dB(), AddServiceParts.A.hpd ?? (AddServiceParts.A.hpd = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aF)));
            modelBuilder.Entity(lc.ol.@do(), AddServiceParts.A.hpe ?? (AddServiceParts.A.hpe = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.af)));
            modelBuilder.Entity(lc.ol.ex(), AddServiceParts.A.hpf ?? (AddServiceParts.A.hpf = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aG)));
            modelBuilder.Entity(lc.ol.fY(), AddServiceParts.A.hpg ?? (AddServiceParts.A.hpg = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ag)));
            modelBuilder.Entity(lc.ol.Fd(), AddServiceParts.A.hph ?? (AddServiceParts.A.hph = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aH)));
            modelBuilder.Entity(lc.ol.dC(), AddServiceParts.A.hpi ?? (AddServiceParts.A.hpi = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ah)));
            modelBuilder.Entity(lc.ol.Fv(), AddServiceParts.A.hpj ?? (AddServiceParts.A.hpj = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aI)));
            modelBuilder.Entity(lc.ol.dc(), AddServiceParts.A.hpk ?? (AddServiceParts.A.hpk = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ai)));
            modelBuilder.Entity(lc.ol.FN(), AddServiceParts.A.hpl ?? (AddServiceParts.A.hpl = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aJ)));
            modelBuilder.Entity(lc.ol.dD(), AddServiceParts.A.hpm ?? (AddServiceParts.A.hpm = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aj)));
            modelBuilder.Entity(lc.ol.dd(), AddServiceParts.A.hpn ?? (AddServiceParts.A.hpn = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aK)));
            modelBuilder.Entity(lc.ol.fA(), AddServiceParts.A.hpo ?? (AddServiceParts.A.hpo = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ak)));
            modelBuilder.Entity(lc.ol.dx(), AddServiceParts.A.hpp ?? (AddServiceParts.A.hpp = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aL)));
            modelBuilder.Entity(lc.ol.Ex(), AddServiceParts.A.hpq ?? (AddServiceParts.A.hpq = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.al)));
            modelBuilder.Entity(lc.ol.dE(), AddServiceParts.A.hpr ?? (AddServiceParts.A.hpr = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aM)));
            modelBuilder.Entity(lc.ol.de(), AddServiceParts.A.hps ?? (AddServiceParts.A.hps = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.am)));
            modelBuilder.Entity(lc.ol.fL(), AddServiceParts.A.hpt ?? (AddServiceParts.A.hpt = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aN)));
            modelBuilder.Entity(lc.ol.dF(), AddServiceParts.A.hpu ?? (AddServiceParts.A.hpu = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.an)));
            modelBuilder.Entity(lc.ol.fv(), AddServiceParts.A.hpv ?? (AddServiceParts.A.hpv = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aO)));
            modelBuilder.Entity(lc.ol.df(), AddServiceParts.A.hpw ?? (AddServiceParts.A.hpw = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ao)));
            modelBuilder.Entity(lc.ol.dG(), AddServiceParts.A.hpx ?? (AddServiceParts.A.hpx = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aP)));
            modelBuilder.Entity(lc.ol.EQ(), AddServiceParts.A.hpy ?? (AddServiceParts.A.hpy = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ap)));
            modelBuilder.Entity(lc.ol.dg(), AddServiceParts.A.hpz ?? (AddServiceParts.A.hpz = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aQ)));
            modelBuilder.Entity(lc.ol.dH(), AddServiceParts.A.hqa ?? (AddServiceParts.A.hqa = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aq)));
            modelBuilder.Entity(lc.ol.Gh(), AddServiceParts.A.hqb ?? (AddServiceParts.A.hqb = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aR)));
            modelBuilder.Entity(lc.ol.gj(), AddServiceParts.A.hqc ?? (AddServiceParts.A.hqc = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ar)));
            modelBuilder.Entity(lc.ol.gK(), AddServiceParts.A.hqd ?? (AddServiceParts.A.hqd = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aS)));
            modelBuilder.Entity(lc.ol.Gt(), AddServiceParts.A.hqe ?? (AddServiceParts.A.hqe = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.@as)));
            modelBuilder.Entity(lc.ol.GU(), AddServiceParts.A.hqf ?? (AddServiceParts.A.hqf = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aT)));
            modelBuilder.Entity(lc.ol.Gu(), AddServiceParts.A.hqg ?? (AddServiceParts.A.hqg = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.at)));
            modelBuilder.Entity(lc.ol.GV(), AddServiceParts.A.hqh ?? (AddServiceParts.A.hqh = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aU)));
            modelBuilder.Entity(lc.ol.Gz(), AddServiceParts.A.hqi ?? (AddServiceParts.A.hqi = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.au)));
            modelBuilder.Entity(lc.ol.gA(), AddServiceParts.A.hqj ?? (AddServiceParts.A.hqj = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aV)));
            modelBuilder.Entity(lc.ol.FQ(), AddServiceParts.A.hqk ?? (AddServiceParts.A.hqk = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.av)));
            modelBuilder.Entity(lc.ol.dI(), AddServiceParts.A.hql ?? (AddServiceParts.A.hql = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aW)));
            modelBuilder.Entity(lc.ol.FE(), AddServiceParts.A.hqm ?? (AddServiceParts.A.hqm = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aw)));
            modelBuilder.Entity(lc.ol.dV(), AddServiceParts.A.hqn ?? (AddServiceParts.A.hqn = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aX)));
            modelBuilder.Entity(lc.ol.dJ(), AddServiceParts.A.hqo ?? (AddServiceParts.A.hqo = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ax)));
            modelBuilder.Entity(lc.ol.gD(), AddServiceParts.A.hqp ?? (AddServiceParts.A.hqp = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aY)));
            modelBuilder.Entity(lc.ol.GH(), AddServiceParts.A.hqq ?? (AddServiceParts.A.hqq = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.ay)));
            modelBuilder.Entity(lc.ol.dB(), AddServiceParts.A.hqr ?? (AddServiceParts.A.hqr = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.aZ)));
            modelBuilder.Entity(lc.ol.ex(), AddServiceParts.A.hqs ?? (AddServiceParts.A.hqs = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.az)));
            modelBuilder.Entity(lc.ol.db(), AddServiceParts.A.hqt ?? (AddServiceParts.A.hqt = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.BA)));
            modelBuilder.Entity(lc.ol.FW(), AddServiceParts.A.hqu ?? (AddServiceParts.A.hqu = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.Ba)));
            modelBuilder.Entity(lc.ol.dc(), AddServiceParts.A.hqv ?? (AddServiceParts.A.hqv = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.BB)));
            modelBuilder.Entity(lc.ol.Fz(), AddServiceParts.A.hqw ?? (AddServiceParts.A.hqw = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.Bb)));
            modelBuilder.Entity(lc.ol.dE(), AddServiceParts.A.hqx ?? (AddServiceParts.A.hqx = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.BC)));
            modelBuilder.Entity(lc.ol.dG(), AddServiceParts.A.hqy ?? (AddServiceParts.A.hqy = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.Bc)));
            modelBuilder.Entity(lc.ol.Gh(), AddServiceParts.A.hqz ?? (AddServiceParts.A.hqz = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.BD)));
            modelBuilder.Entity(lc.ol.gj(), AddServiceParts.A.hra ?? (AddServiceParts.A.hra = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.Bd)));
            modelBuilder.Entity(lc.ol.Gt(), AddServiceParts.A.hrb ?? (AddServiceParts.A.hrb = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.BE)));
            modelBuilder.Entity(lc.ol.fl(), AddServiceParts.A.hrc ?? (AddServiceParts.A.hrc = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.Be)));
            modelBuilder.Entity(lc.ol.Fp(), AddServiceParts.A.hrd ?? (AddServiceParts.A.hrd = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.BF)));
            modelBuilder.Entity(lc.ol.di(), AddServiceParts.A.hre ?? (AddServiceParts.A.hre = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.Bf)));
            modelBuilder.Entity(lc.ol.dj(), AddServiceParts.A.hrf ?? (AddServiceParts.A.hrf = new System.Action<Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder>(AddServiceParts.A.hmo.BG)));
        }
    }
}
